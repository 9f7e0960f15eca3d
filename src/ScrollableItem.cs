// Missing game type, written from its callers: one entry of a scrollable popup (an avatar, a friend, a talk...).
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollableItem : PopUpElement
{
	public Image border;
	public Image skinImage;

	[NonSerialized]
	public ScrollableObject scrollableObject;

	protected Action<ScrollableObject> _onClickItem;

	public virtual void InitScrollableItem(ScrollableObject scrollableObject, Action<ScrollableObject> onClick)
	{
		this.scrollableObject = scrollableObject;
		_onClickItem = onClick;

		skinImage.sprite = scrollableObject.img;
		border.enabled = scrollableObject.selected;
	}

	public virtual void OnClick()
	{
		if (_onClickItem != null) _onClickItem(scrollableObject);
	}
}
