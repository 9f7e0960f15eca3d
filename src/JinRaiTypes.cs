/*
 * Holds the JinRaiType catalogue, which can be looked up by id, picked from at random, and
 * serialized as one list. JinRais keeps a reference to an instance of it to resolve categories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JinRaiTypes : MultiItemSO
{
  public List<JinRaiType> list = new List<JinRaiType>();

  protected override void RestoreSet(object so)
  {
    JinRaiTypes receivedSo = (JinRaiTypes)so;
    // Assigns the other instance's list object, so both share one list.
    list = receivedSo.list;
  }

  public override void Add(BaseC item)
  {
    list.Add((JinRaiType)item);
  }

  public override void Remove(BaseC item)
  {
    list.Remove((JinRaiType)item);
  }
  
  private int[] GetIds()
  {
    // Collects the ids in list order.
    var ids = new int[list.Count];
    for (int i = 0; i < list.Count; i++)
    {
      ids[i] = list[i].id;
    }
    return ids;
  }

  public JinRaiType GetFromId(int id)
  {
    return list.Find(j => j.id == id);
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<JinRaiType>)ObjectSerializer.ByteArrayToObject(data);
  }

  public JinRaiType GetRandomType()
  {
    // Random.Range with int arguments excludes the maximum, so any index from 0 to Count - 1 can
    // come up. With an empty list the range yields 0, and list[0] throws.
    return list[UnityEngine.Random.Range(0, list.Count)];
  }
}
