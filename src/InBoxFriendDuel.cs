/*
 * Duel-invite inbox entry whose title is the translated message text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InBoxFriendDuel : InBoxMessage {

	public override void Init(EmailsS msg, InBoxManager manager) {
		this.manager = manager;
		message = msg;		
		title.text = TranslationManager.Parse(msg.message);
	}

	/// <summary>
	/// Does nothing when the sender is missing from the friend list; otherwise it sends the
	/// acceptance, deletes the entry and shows a DUELOK notification.
	/// </summary>
	public virtual void Duel() {
		FriendsS fs = GameManager.instance.friends.list.Find(f => f.id == message.senderId);
		if(fs != null) {
			HubClient.instance.SendAcceptDuel(fs);
			Delete();
			NotificationManager.instance.Show(HubClient.MessageType.DUELOK, fs);
		}
	}
}
