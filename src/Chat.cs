/*
 * A draggable chat window for one friend. Init binds it to a friend and to its ChatManager. Send
 * shows the local player's line and forwards it to the friend through HubClient as a
 * CHAT|userId|text string. Receive appends the friend's lines or a quit notice. Close raises
 * OnClose, removes the window from the manager and destroys it, so Init must run before any other
 * call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class Chat : MonoBehaviour, IDragHandler
{
	public InputField inputText;
	public RectTransform chatPanel;
	public GameObject chatMessage;
	/// <summary>
	/// Index 0 colors the local player's lines and index 1 the friend's lines, so at least two
	/// entries are required.
	/// </summary>
	public Color[] colorText;
	public Text friendName;
	public FriendsS friend;
	public Button closeBtn;
	public GridSizeAdaptor resizer;
	public Scrollbar scroll;

	private ChatManager _manager;
	/// <summary>
	/// Holds every message line in order of arrival, and FocusText reads only the last one.
	/// </summary>
	private List<Text> textList = new List<Text>();

	public event EventHandler OnClose;

	public void Init(FriendsS friend, ChatManager manager)
	{
		_manager = manager;
		this.friendName.text = friend.name;
		this.friend = friend;
	}

	public void Send()
	{
		// Empty input sends nothing, but whitespace-only text still goes through.
		if(inputText.text != string.Empty)
		{
			Text message = Instantiate<GameObject>(chatMessage).GetComponent<Text>();
			message.transform.SetParent(chatPanel);
			// The scale is reset after reparenting so the new line's scale doesn't inherit
			// adjustments from the canvas hierarchy.
			message.transform.localScale = Vector3.one;
			message.text = GameManager.instance.playerProfil.user.userName + " : " + inputText.text;
			message.color = colorText[0];

			// The peer receives a pipe-separated string, so user 42 typing hi sends CHAT|42|hi,
			// and any pipes inside the text are sent unchanged.
			HubClient.instance.SendToClient(friend.signalId, "CHAT|" + GameManager.instance.playerProfil.user.userId + "|" + inputText.text);

			inputText.text = string.Empty;

			textList.Add(message);
			resizer.Resize();

			StartCoroutine(FocusText());
		}
	}

	public void Receive(string message, bool quit = false)
	{
		Text txt = Instantiate<GameObject>(chatMessage).GetComponent<Text>();
		txt.transform.SetParent(chatPanel);
		txt.transform.localScale = Vector3.one;

		if(!quit)
		{
			txt.text = friend.name + " : " + message;
		}
		else
		{
			// A quit notice reads as a sentence, the name followed by a space and the text, rather
			// than a name : text line.
			txt.text = friend.name + " " + message;
		}
		txt.color = colorText[1];
		
		textList.Add(txt);
		resizer.Resize();

		StartCoroutine(FocusText());
	}

	private IEnumerator FocusText()
	{
		// Waiting several frames gives layout rebuilds time to run before the new line's preferred
		// height is measured.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Pins the newest line's LayoutElement to its measured preferred height, then sets the
		// scrollbar to 0.
		textList[textList.Count - 1].GetComponent<LayoutElement>().preferredHeight = LayoutUtility.GetPreferredHeight(textList[textList.Count - 1].GetComponent<RectTransform>());
		scroll.value = 0f;
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Raises the window above its siblings and moves it to follow the pointer.
		transform.SetAsLastSibling();
		transform.position = eventData.position;
	}

	public void Close()
	{
		// The button is disabled first so a second click during teardown can't call Close again.
		closeBtn.interactable = false;
		if(OnClose != null)
		{
			OnClose(this, new EventArgs());
		}

		// Unregistering before Destroy stops DisplayMessage and Quit from finding this window.
		_manager.Close(this);

		Destroy(this.gameObject);
	}
}
