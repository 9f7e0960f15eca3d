/*
 * Holds a list of BossEventRule items behind the MultiItemSO interface. Add and Remove cast each
 * BaseC to BossEventRule, the whole list is turned into bytes and back with ObjectSerializer, and
 * lookup by id goes through the base GetFromId.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossEventRules : MultiItemSO
{
  public List<BossEventRule> list = new List<BossEventRule>();

  protected override void RestoreSet(object so)
  {
    base.RestoreSet(so);
  }

  public override void Add(BaseC item)
  {
    // The cast throws InvalidCastException if item is not a BossEventRule.
    list.Add((BossEventRule)item);
  }
  
  public override void Remove(BaseC item)
  {
    list.Remove((BossEventRule)item);
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<BossEventRule>)ObjectSerializer.ByteArrayToObject(data);
  }

  public BossEventRule GetFromId(int id)
  {
    return GetFromId(list, id);
  }
}
