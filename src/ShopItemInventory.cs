/*
 * Serializable record of an owned shop purchase: shop entry id, item type, item id and count.
 */
using UnityEngine;

[System.Serializable]
public class ShopItemInventory : BaseC
{
	public int shopItemId;
	public ShopItem.ShopItemType type;
	public int itemId;
	public int itemCount;
}
