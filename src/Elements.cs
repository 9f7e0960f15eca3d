/*
 * Holds Element entries, finds them by id and stores only the list when serialized; Add and Remove
 * do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Elements : MultiItemSO {

    public List<Element> list = new List<Element>();

    public override void Add(BaseC item)
    {
    }

    public override void Remove(BaseC item)
    {
    }

    private int[] GetIds()
    {
        int[] ids = new int[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            ids[i] = list[i].id;
        }
        return ids;
    }

    public Element GetFromId(int id)
    {
        // Returns null when no id matches, but throws InvalidOperationException if two entries
        // share the id.
        return list.SingleOrDefault(s => s.id == id);
    }

    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        this.list = (List<Element>)ObjectSerializer.ByteArrayToObject(data);
    }
}
