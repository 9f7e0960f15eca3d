/*
 * Chooses which IADisplayRule to show from a list that can also be serialized to bytes.
 * GetIAProfil first lets each open rule try to close itself. It keeps the rules still open whose
 * CheckDisplay passes, then returns a random one among those with the highest importanceLvl.
 */
using System.Collections.Generic;
using UnityEngine;

public class IADisplayRules : MultiItemSO
{
  public List<IADisplayRule> list = new List<IADisplayRule>();

  protected override void RestoreSet(object so)
  {
    base.RestoreSet(so);
  }

  public override void Add(BaseC item)
  {
    list.Add((IADisplayRule)item);
  }

  public override void Remove(BaseC item)
  {
    list.Remove((IADisplayRule)item);
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<IADisplayRule>)ObjectSerializer.ByteArrayToObject(data);
  }

  public IADisplayRule GetFromId(int id)
  {
    return GetFromId(list, id);
  }

  public IADisplayRule GetIAProfil()
  {
    List<IADisplayRule> toDisplay = new List<IADisplayRule>();
    for (int i = 0; i < this.list.Count; i++)
    {
      if(list[i].closed == false)
      {
        // TryClose runs before the display check, so a rule that closes now is already skipped in
        // this pass.
        list[i].TryClose();
      }

      if(list[i].closed == false)
      {
        if (list[i].CheckDisplay())
        {
          toDisplay.Add(list[i]);
        }
      }
    }

    // Starting at -1 lets an importance of 0 win. With candidates at importance 2, 5 and 5,
    // maxPriority ends at 5 and one of the two 5s is picked at random.
    int maxPriority = -1;
    for (int i = 0; i < toDisplay.Count; i++)
    {
      if (toDisplay[i].importanceLvl > maxPriority)
      {
        maxPriority = toDisplay[i].importanceLvl;
      }
    }
    return toDisplay.FindAll(rules => rules.importanceLvl == maxPriority).GetRandomItem();
  }
}
