/*
 * Friend inbox message that keeps the base initialisation and opening behaviour.
 */
using UnityEngine;

public class InBoxFriendMessage : InBoxMessage {

	public override void Init(EmailsS msg, InBoxManager manager) {
		base.Init(msg, manager);
	}

	protected override void OnOpenMessage() {
		base.OnOpenMessage();
	}
}
