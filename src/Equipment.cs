// Missing game type, written from its callers: item of Equipments (GameManager.weapons / shields), the design data of a weapon or shield.
using System;
using UnityEngine;

[Serializable]
public class Equipment : BaseC
{
    public EquipmentType equipmentType;
    public int price;
    // The spirit this signature equipment belongs to (<= 0: any spirit).
    public int spiritId = -1;
    // Linked equipment stays with its spirit and cannot be unequipped freely.
    public bool linked;

    public Sprite Icon
    {
        get { return GetObject<Sprite>("icon"); }
    }

    public Sprite Skin
    {
        get { return GetObject<Sprite>("skin"); }
    }
}
