/*
 * Stores ChestPack items for lookup by id. The list is loaded from bytes through DeserializeSet or
 * taken over from another instance in RestoreSet.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestPacks : MultiItemSO
{
  public List<ChestPack> list = new List<ChestPack>();

  protected override void RestoreSet(object so)
  {
    ChestPacks receivedSo = (ChestPacks)so;
    // Assigns the other instance's list object, so both instances share one list afterwards.
    list = receivedSo.list;
  }

  public override void Add(BaseC item)
  {
    list.Add((ChestPack)item);
  }

  public ChestPack GetFromId(int id)
  {
    // Returns the first pack with that id, or null.
    return list.Find(sI => sI.id == id);
  }
  
  public override void Remove(BaseC item)
  {
    list.Remove((ChestPack)item);
  }
  
  private int[] GetIds()
  {
    var ids = new int[list.Count];
    for (int i = 0; i < list.Count; i++)
    {
      ids[i] = list[i].id;
    }
    return ids;
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<ChestPack>)ObjectSerializer.ByteArrayToObject(data);
  }
}
