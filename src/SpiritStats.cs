using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Container for SpiritStat SO
/// </summary>
public class SpiritStats : MultiItemSO 
{
	/// <summary>
	/// min random spirit atk
	/// </summary>
	public float minAtk;

	/// <summary>
	/// max random spirit atk
	/// </summary>
	public float maxAtk;

	/// <summary>
	/// min random spirit def
	/// </summary>
	public float minDef;

	/// <summary>
	/// max random spirit def
	/// </summary>
	public float maxDef;

	/// <summary>
	/// min random spirit dki
	/// </summary>
	public float minDki;

	/// <summary>
	/// max random spirit dki
	/// </summary>
	public float maxDki;

	/// <summary>
	/// min random spirit mag
	/// </summary>
	public float minMag;

	/// <summary>
	/// mx random spirit mag
	/// </summary>
	public float maxMag;

	/// <summary>
	/// min random spirit pv
	/// </summary>
	public float minPv;

	/// <summary>
	/// max random spirit pv
	/// </summary>
	public float maxPv;

	/// <summary>
	/// contains all Spirit SO stored for ref
	/// </summary>
	public Spirits SpiritsSO;

	public List<SpiritStat> list = new List<SpiritStat>();

    #region Serializable/Deserializable
    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    /// <summary>
	/// Add a new spiritStat for render
	/// </summary>
	/// <param name="item"></param>
	override public void Add(BaseC item)
	{
		list.Add((SpiritStat)item);
	}

	/// <summary>
	/// Removes a SpiritStat for render
	/// </summary>
	/// <param name="item"></param>
	override public void Remove(BaseC item)
	{
		list.Remove((SpiritStat)item);
	}

	/// <summary>
	/// Get Ids of SpiritStats that are loaded
	/// </summary>
	/// <returns></returns>
	int[] GetIds () {
		// Ids come back in list order, one per stat.
		int[] r = new int[list.Count];
		for(int i = 0;i < list.Count;i++){
			r [i] = list [i].id;
		}
		return r;
	}

	/// <summary>
	/// Return a spiritstat with its Id
	/// </summary>
	/// <param name="statId"></param>
	/// <returns></returns>
	public SpiritStat GetFromId(int statId)
	{
        // First stat with that id, or null when none matches.
        return list.Find(s => s.id == statId);
	}
    #region SpiritId
    /// <summary>
    /// Returns a stat with its corresponding spirit
    /// </summary>
    /// <param name="spiritId"></param>
    /// <returns></returns>
    public SpiritStat GetFromSpiritId(int spiritId)
    {
        // Event stats are skipped, so a spirit's regular stat is returned even when an event stat
        // shares its spiritId. Null when no regular stat exists.
        return list.Find(s => s.spiritId == spiritId && s.isEvent != true);
    }
	public SpiritStat GetEventSpirit()
	{
		// First stat flagged isEvent, or null when there is none.
		return list.Find(s => s.isEvent == true);
	}
    #endregion
    /// <summary>
    /// Convert to byte[] for web
    /// </summary>
    /// <returns></returns>
    override public byte[] SerializeSet()
	{
		return ObjectSerializer.ObjectToByteArray(list);
	}

	/// <summary>
	/// Convert from byte[] (received from web)
	/// </summary>
	/// <param name="data"></param>
	override public void DeserializeSet(byte[] data)
	{
		// Replaces the whole list; stats added earlier through Add are dropped.
		list = (List<SpiritStat>)ObjectSerializer.ByteArrayToObject(data);
	}
#endregion
	#region Random

	public SpiritStat GetRandomStat()
	{
		// The integer Range excludes its upper bound, so the index runs from 0 to Count - 1. The
		// list must hold at least one stat.
		return list[UnityEngine.Random.Range(0,list.Count)];
	}
    #endregion

	#region Misc
    /// <summary>
    /// Change the boss event spirit life
    /// </summary>
    /// <param name="maxLife"></param>
	public void SetBossEventStat(int maxLife)
    {
		// Only the first event stat changes. An event stat must exist, since SS is dereferenced
		// without a check.
		SpiritStat SS = list.Find(s => s.isEvent == true);
		SS.maxHealth = maxLife;
    }
	#endregion
}
