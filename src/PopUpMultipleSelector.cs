/*
 * Multi-select list popup. Each object becomes a ScrollableMultiItem under the grid, starting
 * selected with its border shown. Clicks go to the given handler, and the validate callback is
 * stored for later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopUpMultipleSelector : PopUpScrollable
{
	public override void LoadScrollabledList(List<ScrollableObject> scrollableObjectList, Action<ScrollableObject> OnItemClick, Action OnValidate)
	{
		items = new ScrollableItem[scrollableObjectList.Count];

		_onValidate = OnValidate;

		for (int i = 0; i < scrollableObjectList.Count; i++)
		{
			ScrollableMultiItem item = Instantiate<GameObject>(scrollableItemPrefab).GetComponent<ScrollableMultiItem>();
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position.
			item.transform.SetParent(scrollableGrid, false);
			item.transform.localScale = Vector3.one;
			item.InitScrollableItem(scrollableObjectList[i], OnItemClick);
			// Marks every entry selected up front, so if nothing is clicked, all objects count as
			// chosen.
			scrollableObjectList[i].selected = true;
			item.border.enabled = true;
			items[i] = item;
		}
	}

	protected override void OnItemClick(ScrollableObject item)
	{
		base.OnItemClick(item);
	}
}
