// Missing game type, written from its callers: a popup listing ScrollableObjects (avatars, daily rewards, friends); one item is
// selected at a time, the validate button hands the choice back.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopUpScrollable : PopUp
{
	public RectTransform scrollableGrid;
	public GameObject scrollableItemPrefab;

	public ScrollableItem[] items = new ScrollableItem[0];

	protected Action _onValidate;
	private Action<ScrollableObject> _onItemClick;

	public virtual void LoadScrollabledList(List<ScrollableObject> scrollableObjectList, Action<ScrollableObject> onItemClick = null, Action onValidate = null)
	{
		InitPopUp();

		_onItemClick = onItemClick;
		_onValidate = onValidate;
		items = new ScrollableItem[scrollableObjectList.Count];

		for (int i = 0; i < scrollableObjectList.Count; i++)
		{
			ScrollableItem item = Instantiate(scrollableItemPrefab).GetComponent<ScrollableItem>();
			item.transform.SetParent(scrollableGrid, false);
			item.transform.localScale = Vector3.one;
			item.InitScrollableItem(scrollableObjectList[i], OnItemClick);
			items[i] = item;
		}
	}

	protected virtual void InitPopUp()
	{
	}

	protected virtual void OnItemClick(ScrollableObject item)
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i].scrollableObject.selected = items[i].scrollableObject == item;
			items[i].border.enabled = items[i].scrollableObject.selected;
		}

		if (_onItemClick != null) _onItemClick(item);
	}

	/// The validate button.
	public void Validate()
	{
		if (_onValidate != null) _onValidate();
		Hide();
	}
}
