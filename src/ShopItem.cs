/*
 * Describes one shop entry: what is sold and how many, its price, currency, purchase kind and
 * required level, plus an icon loaded on demand. IsEquals and IsEmpty compare these fields field
 * by field, and both read ShopIcon, so calling them can load the sprite.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class ShopItem : BaseC
{
	public enum ShopItemType
	{
		PassiveBonus,
		Skin,
		Gems,
		None
	}

	public enum ShopMoneyType
	{
		BattlePoint,
		Gems,
		RealMoney,
		Ad,
		None
	}

	public ShopItemType itemType = ShopItemType.None;
	public string description = string.Empty;
	public int count = 0;
	public int itemId = -1;

	/// <summary>
	/// Not serialized, so it starts empty after loading and is filled on the first ShopIcon access.
	/// </summary>
	[System.NonSerialized] Sprite _shopIcon;
	public Sprite ShopIcon
	{
		get
		{
			// A null result is not kept, so a missing sprite is looked up again on every access.
			if(_shopIcon == null)
			{
				_shopIcon = GetPathObject<Sprite>();
			}

			return _shopIcon;
		}
	}

	public ProductType consumptionType = ProductType.Consumable;
	public ShopMoneyType moneyType = ShopMoneyType.None;
	public int cost = 0;
	public int requireLevel = 1;

	public bool IsEquals(ShopItem otherItem)
	{
		if(otherItem != null)
		{
			// consumptionType is not part of this comparison.
			return 
				itemType == otherItem.itemType &&
				description == otherItem.description &&
				count == otherItem.count &&
				cost == otherItem.cost &&
				itemId == otherItem.itemId &&
				ShopIcon == otherItem.ShopIcon &&
				moneyType == otherItem.moneyType &&
				requireLevel == otherItem.requireLevel;
		}

		return false;
	}

	public bool IsEmpty()
	{
		return 
			itemType == ShopItemType.None &&
			description == string.Empty &&
			count == 0 &&
			cost == 0 &&
			itemId == 0 &&
			ShopIcon == null &&
			moneyType == ShopMoneyType.None &&
			requireLevel == 1;
	}
}
