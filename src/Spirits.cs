using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class Spirits : MultiItemSO
{
    public const float LEVELCONST = .4f; //multiplicator for each level (float)
    public const int LEVELMAX = 60; //max level (int)

	/// <summary>
	/// contains all SpiritStat for ref
	/// </summary>
	public SpiritStats spiritStatsSO;

	public List<Spirit> list = new List<Spirit>();


    #region Serializable/Deserializable
    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    /// <summary>
	/// Add a new spirit to render
	/// </summary>
	/// <param name="item"></param>
	override public void Add(BaseC item)
    {
        list.Add((Spirit)item);
    }
    /// <summary>
    /// Delete a Spirit for render
    /// </summary>
    /// <param name="item"></param>
    override public void Remove(BaseC item)
    {
        list.Remove((Spirit)item);
    }
    /// <summary>
    /// Give Ids of Spirit that are loaded
    /// </summary>
    /// <returns></returns>
    int[] GetIds()
    {
        int[] r = new int[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            r[i] = list[i].id;
        }
        return r;
    }
    /// <summary>
    /// return a Spirit with its id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Spirit GetFromId(int id)
    {
        return list.Find(s => s.id == id);
    }

    /// <summary>
    /// Convert to a byte[] to send on web
    /// </summary>
    /// <returns></returns>
    override public byte[] SerializeSet()
	{
		return ObjectSerializer.ObjectToByteArray(list);
	}

	/// <summary>
	/// Convert from a byte[] that was received from web
	/// </summary>
	/// <param name="data"></param>
	override public void DeserializeSet(byte[] data)
	{
		list = (List<Spirit>)ObjectSerializer.ByteArrayToObject(data);
	}
    #endregion
    #region Random
    /// <summary>
    /// Get a random spirit with an rarity and not in the excludedSpiritIds list
    /// </summary>
    /// <param name="rarity"></param>
    /// <param name="excludedSpiritsId"></param>
    /// <returns></returns>
    public Spirit GetRandomSpirit(Rarity rarity, int[] excludedSpiritsId = null)
    {
        Spirit[] includedList = GetIncludedSpirits(excludedSpiritsId);

        includedList = includedList.Where(s => s.rarity == rarity).ToArray();

        // Null when no included spirit has that rarity.
        return includedList.Length > 0 ? includedList[UnityEngine.Random.Range(0, includedList.Length)] : null;
    }

    /// <summary>
    /// get randoom spirit not in given list
    /// </summary>
    /// <param name="excludedSpiritsId"></param>
    /// <returns></returns>
    public Spirit GetRandomSpirit(int[] excludedSpiritsId = null)
    {
        Spirit[] includedList = GetIncludedSpirits(excludedSpiritsId);
        // No null fallback here. includedList must be non-empty, and Range excludes its upper
        // bound.
        return includedList[UnityEngine.Random.Range(0, includedList.Length)];
    }



    /// <summary>
    /// Get a random spirit not owned by player. Return null if not found (means every spirits are unlocked by player)
    /// </summary>
    /// <returns></returns>
    public Spirit GetRandomLockedSpirit()
    {
        List<Spirit> lockedSpirits = GetIncludedSpirits(null).ToList();
        // A spirit counts as owned when GameManager.instance.userSpirits has an entry with its id,
        // so GameManager.instance must be set.
        lockedSpirits.RemoveAll(sp => GameManager.instance.userSpirits.list.Find(usp => usp.spiritId == sp.id) != null);
        if(lockedSpirits.Count == 0)
        {
            return null;
        }
        return lockedSpirits.GetRandomItem<Spirit>();
    }


    /// <summary>
    /// Used internaly to get an array of spirits that are not equal to excluded ids list
    /// </summary>
    /// <param name="excludedSpiritsId"></param>
    /// <returns></returns>
    public Spirit[] GetIncludedSpirits(int[] excludedSpiritsId = null)
    {
        // Only spirits that are both available and playable are candidates.
        Spirit[] IncludedSpirits = list.FindAll(sp => sp.isAvailable && sp.isPlayable).ToArray();
        //retrieves spirits that are not in excludedSpiritsIds list if excluding list is not null
        if (excludedSpiritsId != null && excludedSpiritsId.Length > 0)
        {
            for (int i = 0; i < excludedSpiritsId.Length; i++)
            {
                // One filtering pass per excluded id, so duplicate ids make no difference.
                IncludedSpirits = IncludedSpirits.Where(sp => sp.id != excludedSpiritsId[i]).ToArray();
            }

            // If the exclusions leave nothing, this falls back to the whole list, including
            // unavailable, unplayable and excluded spirits. With no exclusions, an empty result
            // stays empty.
            if (IncludedSpirits.Length == 0)
            {
                IncludedSpirits = list.ToArray();
            }
        }
        return IncludedSpirits;
    }
    #endregion
}
