// Missing game type, written from its callers: a popup with a title and a message (base of the information, yes/no, sell... popups).
using System;
using UnityEngine.UI;

public class PopUpInfo : PopUp
{
	public Text title;
	public Text message;

	// Handed back by the popups that answer (PopUpYesNo).
	[NonSerialized]
	public object userState;
}
