/*
 * Language picker popup. Show builds one item under itemsParent for each available language and
 * marks the one matching the current language as selected. Clicking an item records it and
 * unselects every item, after which the clicked item reselects itself. OK destroys the popup and
 * passes the selected language to OnValidImpl.
 */
using UnityEngine;

public class PopUpLanguage : PopUpInfo
{
	public delegate void OnValid(SystemLanguage language);

	public OnValid OnValidImpl;

	public LanguagesSet availableLanguages;
	public GameObject languageItemPrefab;

	public PopUpLanguageItem[] items;
	public PopUpLanguageItem selectedItem;

	public RectTransform itemsParent;

	public GridSizeAdaptor itemsParentAdaptator;

	// Use this for initialization
	public void Show(SystemLanguage currentLanguage)
	{
		// Starts from an empty array and grows it by one for each shown language, so items holds
		// only available languages, in list order.
		items = new PopUpLanguageItem[0];
		BaseLanguages currentLanguageObj = null;

		for (int i = 0; i < availableLanguages.list.Count; i++)
		{
			currentLanguageObj = availableLanguages.list[i];
			if (currentLanguageObj.isAvailable == false)
			{
				currentLanguageObj = null;
				continue;
			}

			bool isSelected = currentLanguageObj.language == currentLanguage;

			int newLastMemberIndex = items.Length;
			System.Array.Resize(ref items, newLastMemberIndex + 1);
			items[newLastMemberIndex] = GameObject.Instantiate(languageItemPrefab).GetComponent<PopUpLanguageItem>();
			items[newLastMemberIndex].Init(currentLanguageObj.language, currentLanguageObj.localLanguage, isSelected, this);

			items[newLastMemberIndex].transform.SetParent(itemsParent);
			items[newLastMemberIndex].transform.localScale = Vector3.one;

			if (isSelected)
				selectedItem = items[newLastMemberIndex];

			currentLanguageObj = null;
		}

		itemsParentAdaptator.isSizeSet = false;
	}

	/// <summary>
	/// Unselects every item, including the clicked one; PopUpLanguageItem.OnClick calls Select
	/// right after this, so only the clicked item ends up highlighted.
	/// </summary>
	public void OnItemSelected(PopUpLanguageItem item)
	{
		selectedItem = item;

		for (int i = 0; i < items.Length; i++)
		{
			items[i].UnSelect();
		}
	}

	public void OnOkClick()
	{
		// Destroy takes effect at the end of the frame, so the callback below still runs. Nothing
		// is reported when no item is selected or no handler is set.
		Destroy(this.gameObject);

		if (OnValidImpl != null)
			if (selectedItem != null)
				OnValidImpl(selectedItem.language);
	}

	public void OnCloseClick()
	{
		Hide();
	}
}
