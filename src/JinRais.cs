/*
 * Holds JinRai entries and answers two questions about them. It resolves an entry's category
 * through the jinRaiTypes reference, and it picks a random JinRai still to be offered.
 * GetRandomAvailableJinRai reads the player's spirits and the JinRai codex from GameManager, so it
 * uses whatever those two lists hold at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JinRais : MultiItemSO
{
  public JinRaiTypes jinRaiTypes;
  public List<JinRai> list = new List<JinRai>();

  protected override void RestoreSet(object so)
  {
    JinRais receivedSo = (JinRais)so;
    list = receivedSo.list;
  }

  public override void Add(BaseC item)
  {
    list.Add((JinRai)item);
  }

  public override void Remove(BaseC item)
  {
    list.Remove((JinRai)item);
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

  public JinRai GetFromId(int id)
  {
    return list.Find(j => j.id == id);
  }

  public JinRaiCategory GetCategory(int id)
  {
    var jinrai = GetFromId(id);
    // An unknown JinRai id gives JinRaiCategory.None. A known JinRai whose typeId is missing from
    // jinRaiTypes gets null back, and reading category then throws NullReferenceException.
    return jinrai != null ? jinRaiTypes.GetFromId(jinrai.typeId).category : JinRaiCategory.None;
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<JinRai>)ObjectSerializer.ByteArrayToObject(data);
  }

  public JinRai GetRandomAvailableJinRai()
  {
    // Ids of the spirits the player owns.
    var spiritIds = new int[GameManager.instance.userSpirits.list.Count];
    for (int i = 0; i < spiritIds.Length; i++)
    {
      spiritIds[i] = GameManager.instance.userSpirits.list[i].spiritId;
    }

    // Ids of the JinRais already recorded in the codex.
    var jinraiIds = new int[GameManager.instance.JinraisCodex.list.Count];
    for (int i = 0; i < jinraiIds.Length; i++)
    {
      jinraiIds[i] = GameManager.instance.JinraisCodex.list[i].jinRaiId;
    }

    // A candidate must be available, tied to an owned spirit or to spiritId -1, and not yet in the
    // codex. With owned spirits {4} and codex {10}: id 10 is skipped, spiritId 4 or -1 qualifies,
    // and spiritId 7 does not.
    return list.FindAll(jr => jr.available == true && (spiritIds.Contains(jr.spiritId) == true || jr.spiritId == -1) && jinraiIds.Contains(jr.id) == false).GetRandomItem();
  }
}
