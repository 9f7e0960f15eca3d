/*
 * Holds CategoryWeapon entries; Add and Remove cast BaseC to that type, which throws
 * InvalidCastException for any other type, and SerializeSet stores only the list.
 */
using System.Collections.Generic;

public class CategoryWeapons : MultiItemSO
{
    public List<CategoryWeapon> list = new List<CategoryWeapon>();
    
    protected override void RestoreSet(object so)
    {
        CategoryWeapons temp = (CategoryWeapons)so;
        this.list = temp.list;
    }

    public override void Add(BaseC item)
    {
        list.Add((CategoryWeapon)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((CategoryWeapon)item);
    }

    private int[] GetIds()
    {
        // Gives one id per entry in list order; an empty list gives an empty array.
        int[] ids = new int[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            ids[i] = list[i].id;
        }
        return ids;
    }

    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        this.list = (List<CategoryWeapon>)ObjectSerializer.ByteArrayToObject(data);
    }
}
