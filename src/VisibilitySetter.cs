using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Monobehaviour to change the visibility of some objects.
/// </summary>
public class VisibilitySetter : MonoBehaviour {

	// Rect
	[Header("Visibility")]
	public RectTransform visibilityRectTransform;
	private Rect _visibilityRect;

	// Items
	[Header("Items")]
	[SerializeField]
	private List<VisibilitySetterItem> itemList;

	public void Start()
	{
		if ( itemList == null )
		{
			itemList = new List<VisibilitySetterItem>();
		}

		// The visible rect is captured once, so later moves or resizes of visibilityRectTransform
		// are not picked up.
		_visibilityRect = visibilityRectTransform.GetScreenRect();
	}

	/// <summary>
	/// Adds the item.
	/// </summary>
	/// <param name="item">Item.</param>
	public void AddItem( VisibilitySetterItem item ) 
	{
		// Items without a rect or a target are dropped silently. Duplicates are logged and not
		// added again.
		if ( item != null && item.itemRect != null && item.toSetObject != null )
		{
			if ( !itemList.Contains( item ))
			{
				itemList.Add(item);
			}
			else
			{
				Debug.LogWarning("Object not added to list because already exist.");
			}
		}
	}

	/// <summary>
	/// Removes the item.
	/// </summary>
	/// <param name="item">Item.</param>
	public void RemoveItem( VisibilitySetterItem item ) 
	{
		if ( itemList.Contains( item ))
		{
			itemList.Remove(item);
		}
	}

	/// <summary>
	/// Clears the items.
	/// </summary>
	public void ClearItems()
	{
		itemList.Clear();
	}

	/// <summary>
	/// Update visibility of each items
	/// </summary>
	private void Update()
	{
		// Every item is updated each frame against the rect captured in Start.
		for ( int index = 0 ; index < itemList.Count ; index++ )
		{
			itemList[index].UpdateVisibility(_visibilityRect);
		}
	}
}
