/*
 * Holds ChestSkin items, serialized as one whole list with ObjectSerializer. A skin is found
 * either by id through the base lookup or by exact name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestSkins : MultiItemSO
{
  public List<ChestSkin> list = new List<ChestSkin>();

  protected override void RestoreSet(object so)
  {
    base.RestoreSet(so);
  }

  public override void Add(BaseC item)
  {
    list.Add((ChestSkin)item);
  }

  public override void Remove(BaseC item)
  {
    list.Remove((ChestSkin)item);
  }
  
  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<ChestSkin>)ObjectSerializer.ByteArrayToObject(data);
  }

  public ChestSkin GetRankSkin(string name)
  {
    // String == is an exact, case-sensitive match. Returns the first skin with that name, or null.
    return list.Find(r => r.name == name);
  }

  public ChestSkin GetFromId(int id)
  {
    return GetFromId(list, id);
  }
}
