/*
 * Friend-accept inbox entry that shows the sender's avatar; it deletes itself when the sender is
 * not a known friend or once it is opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class InBoxFriendAccept : InBoxMessage {	

	public override void Init(EmailsS msg, InBoxManager manager) {
		this.manager = manager;
		message = msg;
		FriendsS friend = GameManager.instance.friends.GetFromId(msg.senderId);
		if(friend != null) {
			Sprite s = GameManager.instance.avatars.GetFromId(friend.avatarId);
			// Keeps the current sprite when no avatar matches.
			icon.sprite = (s == null)?icon.sprite:s;

			base.Init(msg, manager);
		} else {
			Delete();
		}
		friend = null;
	}

	protected override void OnOpenMessage() {
		Delete();
	}
}
