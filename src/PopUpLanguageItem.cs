/*
 * One row in the language picker. It shows the language's local name, keeps its SystemLanguage,
 * and switches between a highlighted look (reddish border, white background) and a dimmed look. A
 * click is reported to the owning popup before the row selects itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpLanguageItem : MonoBehaviour
{
	public Image background;
	public Image border;
	public Text languageText;
	public SystemLanguage language = SystemLanguage.Unknown;

	public bool isSelected;

	public PopUpLanguage owner;

	// Use this for initialization
	public void Init(SystemLanguage languageName, string languageLocal, bool isCurrent, PopUpLanguage daddy)
	{
		owner = daddy;

		languageText.text = languageLocal;
		this.language = languageName;

		if (isCurrent)
		{
			this.Select();
		}
		else
		{
			this.UnSelect();
		}
	}

	public void OnClick()
	{
		// Order matters: the owner first unselects every item, then this item reselects, leaving
		// it the only highlighted one.
		owner.OnItemSelected(this);
		this.Select();
	}

	public void Select()
	{
		isSelected = true;
		border.color = new Color(1, 0.3176471f, 0.3176471f);
		background.color = Color.white;
	}

	public void UnSelect()
	{
		isSelected = false;
		border.color = Color.white;
		background.color = new Color(0.75f, 0.75f, 0.75f, 0.5f);
	}
}
