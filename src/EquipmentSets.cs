/*
 * Holds EquipmentSet pairings of a weapon id and a shield id. It finds the set a piece of
 * equipment belongs to and builds the bonus stats granted when a matching weapon and shield of one
 * rarity are equipped together.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentSets : MultiItemSO
{
    public List<EquipmentSet> list = new List<EquipmentSet>();

    protected override void RestoreSet(object so)
    {
        EquipmentSets temp = (EquipmentSets)so;
        this.list = temp.list;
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

    public EquipmentSet GetFromId(int id)
    {
        return GetFromId<EquipmentSet>(this.list, id);
    }

    public override void Add(BaseC item)
    {
        list.Add((EquipmentSet)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((EquipmentSet)item);
    }

    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        list = (List<EquipmentSet>)ObjectSerializer.ByteArrayToObject(data);
    }

    public EquipmentSet GetEquipmentSet(UserEquipment equipment)
    {
        EquipmentSet set = null;

        // Weapons match on weaponID and every other equipment type on shieldID; the first matching
        // set is returned, or null.
        if (equipment.type == EquipmentType.Weapon)
            set = list.Find(s => s.weaponID == equipment.equipmentId);
        else
            set = list.Find(s => s.shieldID == equipment.equipmentId);


        return set;
    }

    public StatModifier GetSetStats(UserEquipment weapon, UserEquipment shield)
    {
        StatModifier stat = null;
        //Check if equipments aren't null and at the same rarity
        if (weapon != null && shield != null && weapon.rarity == shield.rarity)
        {
			// Both ids must match within one set, so a weapon and a shield from different sets
			// give no bonus.
			EquipmentSet set = list.Find(eS => eS.weaponID == weapon.equipmentId && eS.shieldID == shield.equipmentId);

            //Find and extract stats
			if (set != null)
			{
				stat = set.GetStats(weapon.rarity);
				// The stats for the shared rarity are flagged Permanent and Instant before being
				// returned; if any check fails, null is returned instead.
				stat.Permanent = true;
				stat.Instant = true;

			}
		}

        return stat;
    }
}
