/*
 * Gift inbox entry that, after the base gift setup, deletes itself when the sender is not a known
 * friend.
 */
using UnityEngine;
using UnityEngine.UI;

public class InBoxFriendGift : InBoxGift {
		
	public override void Init(EmailsS msg, InBoxManager manager) {
		base.Init(msg, manager);
		FriendsS fs = GameManager.instance.friends.GetFromId(msg.senderId);
		if(fs == null) {
			Delete();
		}
		fs = null;
	}

	protected override void OnOpenMessage() {
		base.OnOpenMessage();
	}
}
