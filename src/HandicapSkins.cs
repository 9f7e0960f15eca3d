/*
 * Holds HandicapSkin items for lookup by id, with the whole list serialized to and from bytes
 * through ObjectSerializer.
 */
using System.Collections.Generic;

public class HandicapSkins : MultiItemSO
{
  public List<HandicapSkin> list = new List<HandicapSkin>();

  protected override void RestoreSet(object so)
  {
    // Takes the other instance's list object itself rather than copying its entries, so both share
    // one list. A non-HandicapSkins argument throws InvalidCastException.
    HandicapSkins sI = (HandicapSkins)so;
    list = sI.list;
  }

  public override void Add(BaseC item)
  {
    list.Add((HandicapSkin)item);
  }

  public override void Remove(BaseC item)
  {
    list.Remove((HandicapSkin)item);
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<HandicapSkin>)ObjectSerializer.ByteArrayToObject(data);
  }

  public HandicapSkin GetFromId(int id)
  {
    return GetFromId(list, id);
  }
}
