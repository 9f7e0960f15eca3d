// Missing game type, written from its callers: one of the smith's three forge slots (also sent to the server inside SmithS).
using System;

[Serializable]
public class ForgeSlot
{
    public enum State
    {
        Available,
        Busy,
        Locked,

        // Smith.Forge and Smith.GetRetrieveCost name the free state so.
        Helmet = Available
    }

    public int slotNumber;
    public State slotState;
    // Name of the slot's timer in BKTimerManager.
    public string name;
    public DateTime endForging;
    public int forgingEquipmentId = -1;
    public EquipmentType equipmentType;

    /// Back to its first state: slot 1 free, slots 2 and 3 to be bought.
    public void Reset(int number)
    {
        slotNumber = number;
        name = "ForgeSlot" + number;
        slotState = number == 1 ? State.Available : State.Locked;
        forgingEquipmentId = -1;
        endForging = DateTime.MinValue;
    }

    public void Forge(UserEquipment userEquipment, DateTime end)
    {
        slotState = State.Busy;
        forgingEquipmentId = userEquipment.id;
        equipmentType = userEquipment.type;
        endForging = end;
        userEquipment.forging = true;
    }

    /// Gives the equipment back once its forging time is over.
    public bool Retrieve(DateTime now)
    {
        if (slotState != State.Busy || now < endForging)
            return false;
        Complete();
        return true;
    }

    /// Ends the forging now (the player paid gems for it); Retrieve then gives the equipment back.
    public bool RetrieveSooner(DateTime now)
    {
        if (slotState != State.Busy)
            return false;
        endForging = now;
        return true;
    }

    public void UnlockSlot()
    {
        if (slotState == State.Locked)
            slotState = State.Available;
    }

    // The forge raises the main stat (attack of a weapon, defence of a shield) and frees the slot.
    void Complete()
    {
        UserEquipments set = equipmentType == EquipmentType.Weapon ? GameManager.instance.userWeapons : GameManager.instance.userShields;
        UserEquipment equipment = set != null ? set.GetFromId(forgingEquipmentId) : null;
        slotState = State.Available;
        forgingEquipmentId = -1;
        if (equipment != null)
        {
            equipment.forging = false;
            StatModifier.ModifierType main = equipmentType == EquipmentType.Weapon ? StatModifier.ModifierType.Attack : StatModifier.ModifierType.Defense;
            StatModifierStruct mainStat = new StatModifierStruct(main, equipment.statModifier.GetStat(main));
            if (equipment.forgedCount < UserEquipments.FORGE_MAX_TRY)
                set.ForgeEquipmentSlot(equipment, main, mainStat);
            else
                set.CommitOne(equipment, false);
        }
    }
}
