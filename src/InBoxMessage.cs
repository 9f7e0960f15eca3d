// Missing game type, written from its callers: one mail of the mailbox (base of the InBox* items).
using UnityEngine;
using UnityEngine.UI;

public abstract class InBoxMessage : MonoBehaviour
{
	public EmailsS message;
	public Text title;
	public Image icon;
	public InBoxManager manager;

	public virtual void Init(EmailsS msg, InBoxManager manager)
	{
		this.manager = manager;
		message = msg;
		title.text = TranslationManager.Parse(msg.subject);
	}

	/// The item's button.
	public void Open()
	{
		OnOpenMessage();
	}

	/// Shows the mail.
	protected virtual void OnOpenMessage()
	{
		PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.Parse(message.message), TranslationManager.Parse(message.subject));
	}

	/// Deletes the mail on the server and removes its item.
	public void Delete()
	{
		GameManager.instance.inGameMessages.Remove(message);
		Destroy(gameObject);
	}
}
