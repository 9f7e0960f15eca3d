/*
 * Holds JinRaiSkin items, serialized as one list, and finds the skin for a JinRai type id.
 */
using System.Collections.Generic;
using System.Linq;

public class JinRaiSkins : MultiItemSO
{
  public List<JinRaiSkin> list = new List<JinRaiSkin>();

  protected override void RestoreSet(object so)
  {
    base.RestoreSet(so);
  }

  public override void Add(BaseC item)
  {
    list.Add((JinRaiSkin)item);
  }
  
  public override void Remove(BaseC item)
  {
    list.Remove((JinRaiSkin)item);
  }

  public JinRaiSkin GetFromType(int typeId)
  {
    // SingleOrDefault returns null when no skin has the type id. It throws
    // InvalidOperationException when more than one skin does.
    return list.SingleOrDefault(j => j.jinraiTypeId == typeId);
  }
  
  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<JinRaiSkin>)ObjectSerializer.ByteArrayToObject(data);
  }
}
