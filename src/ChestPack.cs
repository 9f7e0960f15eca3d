using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChestPack : BaseC
{
	public List<int> chestIdList;

	public ChestPack() : base()
	{
		chestIdList = new List<int>();
	}

	/// <summary>
	/// All in random mode, return randomly chested items from chestPackSO
	/// </summary>
	/// <param name="globalRaiserChanceSpecificFactor"></param>
	/// <param name="globalRaiserChanceRarityFactor"></param>
	/// <param name="globalRaiserChanceTypeFactor"></param>
	/// <returns></returns>
	public Chest.ChestItem[] GetRandomChestItemPack(float globalRaiserChanceSpecificFactor = 0f, float globalRaiserChanceRarityFactor = 0f, float globalRaiserChanceTypeFactor = 0f)
	{
		var items = new List<Chest.ChestItem>();

		// One random item per listed id, in list order. Duplicate ids each give their own item,
		// and an empty list gives an empty array.
		for(int i = 0; i < chestIdList.Count; i++)
		{
			// The three factors are passed unchanged to every chest in the pack.
			items.Add(GameManager.instance.chests.GetFromId(chestIdList[i]).GetRandomChestItem(globalRaiserChanceSpecificFactor, globalRaiserChanceRarityFactor, globalRaiserChanceTypeFactor));
		}

		return items.ToArray();
	}
}
