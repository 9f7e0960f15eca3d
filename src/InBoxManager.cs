// Missing game type, written from its callers: the mailbox; lists the player's mails (GameManager.inGameMessages), one item per
// mail made from the template of its type, and rebuilds the list whenever mails come in.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mailbox list built from GameManager.instance.inGameMessages. Incoming mails only mark the list
/// dirty, and Update then rebuilds it at most once per frame. A rebuild destroys the old items and
/// instantiates one clone of the matching type template per mail. The manager listens to incoming
/// mails only while it is enabled.
/// </summary>
public class InBoxManager : MonoBehaviour
{
	public RectTransform content;

	[Header("Templates")]
	public InBoxFriendMessage friendMessage;
	public InBoxFriendGift friendGift;
	public InBoxGift gift;
	public InBoxAdminMessage adminMessage;
	public InBoxFriendDuel duel;
	public InBoxFriendAccept invitationAccepted;
	public InBoxAdminInventoryFull inventoryFull;

	private readonly List<InBoxMessage> _items = new List<InBoxMessage>();
	private bool _dirty;

	void Awake()
	{
		// The templates sit in the scene, so hiding them keeps them out of the visible list, and
		// each clone is activated when it is created.
		foreach (InBoxMessage template in new InBoxMessage[] { friendMessage, friendGift, gift, adminMessage, duel, invitationAccepted, inventoryFull })
			if (template != null) template.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		GameManager.instance.inGameMessages.incomming += OnIncomming;
		// Each enable forces a rebuild, so mails that arrived while the list was disabled are
		// shown.
		_dirty = true;
	}

	void OnDisable()
	{
		if (GameManager.instance != null)
			GameManager.instance.inGameMessages.incomming -= OnIncomming;
	}

	void Update()
	{
		if (_dirty)
		{
			_dirty = false;
			Rebuild();
		}
	}

	/// <summary>
	/// Several mails arriving in the same frame lead to a single rebuild.
	/// </summary>
	private void OnIncomming(EmailsS message)
	{
		_dirty = true;
	}

	private void Rebuild()
	{
		foreach (InBoxMessage item in _items)
			if (item != null) Destroy(item.gameObject);
		_items.Clear();

		// A copy of the list is walked, so the loop is unaffected if the mail list changes while
		// items are being built.
		foreach (EmailsS message in GameManager.instance.inGameMessages.list.ToArray())
		{
			InBoxMessage template = GetTemplate((EmailsS.MessageType)message.type);
			// Mail types without a template get no item.
			if (template == null) continue;

			InBoxMessage item = Instantiate(template, content);
			item.gameObject.SetActive(true);
			_items.Add(item);
			item.Init(message, this);
		}
	}

	private InBoxMessage GetTemplate(EmailsS.MessageType type)
	{
		switch (type)
		{
			case EmailsS.MessageType.FriendMessage: return friendMessage;
			case EmailsS.MessageType.FriendGift: return friendGift;
			case EmailsS.MessageType.Gift: return gift;
			case EmailsS.MessageType.AdminMessage: return adminMessage;
			case EmailsS.MessageType.Duel: return duel;
			case EmailsS.MessageType.InvitationAccepted: return invitationAccepted;
			case EmailsS.MessageType.InventoryFull: return inventoryFull;
		}
		// Friend invitations are answered in the room.
		return null;
	}
}
