/*
 * List row in a multi-selection of friends. It shows the name of the friend whose id equals
 * objectId, or an empty name when none matches, and starts selected with its border on. Each click
 * notifies the handler, then flips both the border and the selected flag.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ScrollableMultiItem : ScrollableItem
{
	public Text userName;

	public override void InitScrollableItem(ScrollableObject scrollableObject, Action<ScrollableObject> onClick)
	{
		base.InitScrollableItem(scrollableObject, onClick);

		FriendsS fr = GameManager.instance.friends.list.Find(f => f.id == scrollableObject.objectId);

		if(fr != null)
		{
			userName.text = fr.name;
		}
		else
		{
			userName.text = string.Empty;
		}

		this.scrollableObject.selected = true;
		border.enabled = true;
	}

	public override void OnClick()
	{
		// The handler is called before the toggle, so it sees the selected state from before the
		// click.
		if (_onClickItem != null) _onClickItem(scrollableObject);

		border.enabled = !border.enabled;
		scrollableObject.selected = border.enabled;
	}
}
