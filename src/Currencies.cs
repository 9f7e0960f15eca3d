// Missing game type, written from its callers: the currencies' design data (data/currencies.json): each currency's icon and its
// worth in gems, by which amounts are converted (missing resources paid in gems).
using System;
using System.Collections.Generic;
using UnityEngine;

public class Currencies : ScriptableObject
{
	public enum Currency
	{
		Gold,
		Gems,
		Energy,
		ForgeScrap,
		JinraiParchment,
		SpiritRune
	}

	[Serializable]
	public class CurrencyInfo
	{
		public Currency currency;
		public Sprite icon;
		// How many gems one unit is worth.
		public float gemsValue = 1f;
	}

	public List<CurrencyInfo> list = new List<CurrencyInfo>();

	private CurrencyInfo Get(Currency currency)
	{
		return list.Find(c => c.currency == currency);
	}

	public Sprite GetIcon(Currency currency)
	{
		CurrencyInfo info = Get(currency);
		return info != null ? info.icon : null;
	}

	/// An amount of one currency in another, rounded up (what must be paid).
	public int Convert(int amount, Currency from, Currency to)
	{
		CurrencyInfo source = Get(from);
		CurrencyInfo target = Get(to);
		if (source == null || target == null || target.gemsValue <= 0f)
			return amount;

		return Mathf.CeilToInt(amount * source.gemsValue / target.gemsValue);
	}
}
