/*
 * Keeps the open Chat windows under this transform. It reuses a window when the same FriendsS
 * object asks again, and routes incoming messages and quit notices to the window whose friend id
 * matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatManager : MonoBehaviour
{
	public GameObject chatPref;

	private List<Chat> chatList = new List<Chat>();

	public Chat InitChat(FriendsS friend)
	{
		// The match is by reference, so a different FriendsS instance for the same friend opens a
		// new window.
		Chat result = chatList.Find(c => c.friend == friend);
		if(result != null)
		{
			return result;
		}

		result = Instantiate<GameObject>(chatPref).GetComponent<Chat>();
		result.transform.SetParent(transform, false);
		result.transform.localScale = Vector3.one;

		result.Init(friend, this);

		chatList.Add(result);

		return result;
	}

	public void DisplayMessage(string id, string message)
	{
		try
		{
			// A non-numeric id makes Parse throw, and if no window is open, Find returns null and
			// Receive throws. Both cases are caught and only a warning is logged.
			chatList.Find(c => c.friend.id == int.Parse(id)).Receive(message);
		}
		catch(System.Exception)
		{
			Debug.LogWarning("Error during receive chat message");
		}
	}

	internal void Quit(FriendsS friendsS)
	{
		try
		{
			// The quit text comes from the "ChatQuit" translation and is shown in the sentence
			// format.
			chatList.Find(c => c.friend.id == friendsS.id).Receive(TranslationManager.GetTranslationStatic("ChatQuit", "Room"), true);
		}
		catch(System.Exception)
		{
			Debug.LogWarning("Error during receive chat quit");
		}
	}

	public void Close(Chat chat)
	{
		chatList.Remove(chat);
		chat = null;
	}
}
