using System;
using System.Collections.Generic;


/// <summary>
/// Contain every spiritSize depending on the size type
/// </summary>
public class SpiritsTypedSize : MultiItemSO
{

    /// <summary>
    /// contains list of loaded spirits size
    /// </summary>
    public List<SpiritTypedSize> list = new List<SpiritTypedSize>();

    #region Serializable/Deserializable
    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    /// <summary>
    /// Add a spirit size to render
    /// </summary>
    /// <param name="item"></param>
    override public void Add(BaseC item)
    {
        // The id is overwritten with the current count, so it equals the list position at
        // insertion: the third item added gets 2. Remove does not renumber the others.
        item.id = list.Count;
        list.Add((SpiritTypedSize)item);
    }
    /// <summary>
    /// Delete a loaded spirit size to render
    /// </summary>
    /// <param name="item"></param>
    override public void Remove(BaseC item)
    {
        list.Remove((SpiritTypedSize)item);
    }
    /// <summary>
    /// Get every Ids of loaded spirit size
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
    /// Get a sizeSpirit obj with its id
    /// </summary>
    /// <param name="spiritSizeId"></param>
    /// <returns></returns>
    public SpiritTypedSize GetFromId(int spiritSizeId)
    {
        // First size with that id, or null when none matches.
        return list.Find(spiritSize => spiritSize.id == spiritSizeId);
    }

    /// <summary>
    /// Convert to byte[] for web
    /// </summary>
    /// <returns></returns>
    override public byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    /// <summary>
    /// Convert from byte[] receive from web
    /// </summary>
    /// <param name="data"></param>
    override public void DeserializeSet(byte[] data)
    {
        // Replaces the list; ids come from the data and are not reassigned here.
        list = (List<SpiritTypedSize>)ObjectSerializer.ByteArrayToObject(data);
    }
    #endregion
}
