/*
 * Holds GameSetting entries, serialized as one whole list, and looks up a setting by its type
 * string.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : MultiItemSO
{
  public List<GameSetting> list = new List<GameSetting>();

  protected override void RestoreSet(object so)
  {
    base.RestoreSet(so);
  }

  public override void Add(BaseC item)
  {
    list.Add((GameSetting)item);
  }
  
  public override void Remove(BaseC item)
  {
    list.Remove((GameSetting)item);
  }

  public GameSetting GetSettingFromType(string type)
  {
    // Returns the first setting whose gameSettingType equals type exactly, or null when none does.
    return list.Find(s => s.gameSettingType == type);
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<GameSetting>)ObjectSerializer.ByteArrayToObject(data);
  }
}
