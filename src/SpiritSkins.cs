using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Container for spirit skins scriptable object
/// </summary>
public class SpiritSkins : MultiItemSO
{
	/// <summary>
	/// Contains list of spirit skins
	/// </summary>
	public List<SpiritSkin> list = new List<SpiritSkin>();

    #region Serializable/Deserializable
    /// <summary>
    /// Passes straight through to the base restore with no extra handling here.
    /// </summary>
    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    /// <summary>
	/// Add a new spirit skin to render
	/// </summary>
	/// <param name="item"></param>
	override public void Add(BaseC item)
    {
        // Throws InvalidCastException if the item is not a SpiritSkin.
        list.Add((SpiritSkin)item);
    }
    /// <summary>
    /// Delete a spirit skin to render
    /// </summary>
    /// <param name="item"></param>
    override public void Remove(BaseC item)
    {
        list.Remove((SpiritSkin)item);
    }
    /// <summary>
    /// Get a SpiritSkin obj with its id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public SpiritSkin GetFromId(int id)
    {
        return GetFromId<SpiritSkin>(list, id);
    }

    /// <summary>
    /// Convert to byte[] to send on the web
    /// </summary>
    /// <returns></returns>
    override public byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    /// <summary>
    /// Convert from byte[] received from web
    /// </summary>
    /// <param name="data"></param>
    override public void DeserializeSet(byte[] data)
    {
        // Replaces the whole list, so skins added earlier through Add are dropped.
        list = (List<SpiritSkin>)ObjectSerializer.ByteArrayToObject(data);
    }
    #endregion

    #region Get
    /// <summary>
    /// Get skins of the given spirit
    /// </summary>
    /// <param name="spiritId"></param>
    /// <returns></returns>
    public List<SpiritSkin> GetSpiritSkins(int spiritId, bool randomizable =false)
    {
        if(randomizable == true)
        {
            // With randomizable set, only skins flagged canRandom are kept; otherwise every skin
            // of the spirit is returned. Gives an empty list, not null, when nothing matches.
            return list.FindAll(skin => skin.spiritId == spiritId && skin.canRandom == true);
        }
        else
        {
            return list.FindAll(skin => skin.spiritId == spiritId);
        }
    }
    #endregion

    #region Random
    public SpiritSkin GetRandomSkinRarity(Rarity rarity)
    {
        // A candidate needs the exact rarity and canRandom set. Returns null when no skin
        // qualifies.
        List<SpiritSkin> targetList = list.FindAll(s => s.rarity == rarity && s.canRandom == true);
        if (targetList != null && targetList.Count > 0)
            return targetList.GetRandomItem<SpiritSkin>();
        else        
            return null;
    }
    #endregion
}
