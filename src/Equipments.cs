// Missing game type, written from its callers: the weapon or shield design set (GameManager.weapons / shields).
using System.Collections.Generic;

public class Equipments : MultiItemSO
{
    public EquipmentStats stats;
    public List<Equipment> list = new List<Equipment>();

    protected override void RestoreSet(object so)
    {
        list = ((Equipments)so).list;
    }

    public override void Add(BaseC item)
    {
        list.Add((Equipment)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((Equipment)item);
    }

    public Equipment GetFromId(int id)
    {
        return GetFromId(list, id);
    }

    /// A random lootable equipment (not a default one), null if there is none.
    public Equipment GetRandomWeapon()
    {
        List<Equipment> lootable = list.FindAll(e => !e.isDefault);
        if (lootable.Count == 0)
            return null;
        return lootable[UnityEngine.Random.Range(0, lootable.Count)];
    }

    /// Called when the armory closes: the icons are loaded on demand, nothing is kept here.
    public void Dispose()
    {
    }

    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        list = (List<Equipment>)ObjectSerializer.ByteArrayToObject(data);
    }
}
