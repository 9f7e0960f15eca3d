// Missing game type, written from its callers: a weapon or shield the player owns (client mirror of UserEquipmentsS).
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class UserEquipment : BaseC
{
    public int equipmentId;
    public EquipmentType type;
    public Rarity rarity;
    public StatModifier statModifier = new StatModifier();
    public int forgedCount;
    public bool forging;
    // Forges done on each stat (index = StatModifierStruct.ID).
    public int[] iteratorForge = new int[Enum.GetValues(typeof(StatModifier.ModifierType)).Length];

    /// <summary>
    /// Id of the linked spirit; -1 means none, and SetLinkedSpirit turns every id of zero or below
    /// into -1.
    /// </summary>
    [SerializeField] private int linkedSpiritId = -1;
    [SerializeField] private bool isNew;

    /// <summary>
    /// Leaves every field at its initialiser: no spirit, an empty StatModifier and one forge
    /// counter per ModifierType.
    /// </summary>
    public UserEquipment() : base()
    {
    }

    /// A new equipment whose stats are drawn inside the given ranges.
    public UserEquipment(int id, int equipmentId, Rarity rarity, StatModifierRange[] modifiers, EquipmentType type, int linkedSpiritId, bool isDefault) : base()
    {
        this.id = id;
        this.equipmentId = equipmentId;
        this.rarity = rarity;
        this.type = type;
        this.isDefault = isDefault;
        // Uses SetLinkedSpirit, not the property, so nothing is committed to the owner list while
        // the object is being built; default equipment is never flagged new.
        SetLinkedSpirit(linkedSpiritId);
        isNew = !isDefault;
        if (modifiers != null)
        {
            for (int i = 0; i < modifiers.Length; i++)
            {
                // Slots that are null, of type None or empty per IsNull leave their stat
                // untouched.
                if (modifiers[i] == null || modifiers[i].modifierType == StatModifier.ModifierType.None || modifiers[i].IsNull())
                    continue;
                // Bounds are ordered first, so a range given as 10..5 acts like 5..10. The int
                // overload of Random.Range excludes its upper bound, hence max + 1: for 5..10 it
                // draws Range(5, 11), any of 5 to 10.
                int min = Mathf.Min(modifiers[i].minRange, modifiers[i].maxRange);
                int max = Mathf.Max(modifiers[i].minRange, modifiers[i].maxRange);
                StatModifier.SetStat(modifiers[i], ref statModifier, UnityEngine.Random.Range(min, max + 1));
            }
        }
    }

    public int LinkedSpiritId
    {
        get { return linkedSpiritId; }
        // Unlike SetLinkedSpirit, stores the value as given, then commits the change through the
        // owning list when a GameManager exists.
        set
        {
            linkedSpiritId = value;
            UserEquipments owner = GetOwner();
            if (owner != null)
                owner.CommitOne(this, false);
        }
    }

    public bool IsNew
    {
        get { return isNew; }
        // Commits nothing; SetViewed clears the flag and commits.
        set { isNew = value; }
    }

    /// Gems to pay to take a linked equipment off its spirit.
    public int unlinkCost
    {
        get
        {
            UserEquipments owner = GetOwner();
            // 0 gems when there is no owner or no unlink table.
            return owner != null && owner.rarityComponents != null && owner.rarityComponents.UnlinkRarity != null ? owner.rarityComponents.UnlinkRarity.GetValue(rarity) : 0;
        }
    }

    public void SetLinkedSpirit(int spiritId)
    {
        linkedSpiritId = spiritId > 0 ? spiritId : -1;
    }

    public void SetViewed()
    {
        isNew = false;
        UserEquipments owner = GetOwner();
        if (owner != null)
            owner.CommitOne(this, false);
    }

    public Equipment GetEquipment()
    {
        // Any type other than Weapon is looked up among the shields; null when that set is not
        // loaded.
        Equipments set = type == EquipmentType.Weapon ? GameManager.instance.weapons : GameManager.instance.shields;
        return set != null ? set.GetFromId(equipmentId) : null;
    }

    public StatModifierRange GetModifierRange(StatModifier.ModifierType modifier)
    {
        Equipments set = type == EquipmentType.Weapon ? GameManager.instance.weapons : GameManager.instance.shields;
        return set.stats.GetModifierRange(type, rarity, modifier);
    }

    /// Forge scraps needed for the next forge.
    public int GetForgeCost()
    {
        UserEquipments owner = GetOwner();
        // Rounded up: a curve value of 12.2 for this rarity and forgedCount costs 13 scraps; 0
        // without an owner or a cost curve.
        return owner != null && owner.forgeCost != null ? Mathf.CeilToInt(owner.forgeCost.Evaluate(rarity, forgedCount)) : 0;
    }

    /// Forge scraps this equipment gives when it is used up as forge material.
    public int GetForgeCostForRecycle()
    {
        return GetForgeCost();
    }

    /// Smith experience won by forging this equipment.
    public int GetForgeXp()
    {
        UserEquipments owner = GetOwner();
        if (owner == null || owner.forgeCost == null || owner.forgeCost.xpWonByRarity == null || owner.forgeCost.xpWonByRarity.Length == 0)
            return 0;
        // The rarity index is clamped to the table, so a rarity past its end earns the last entry.
        return owner.forgeCost.xpWonByRarity[Mathf.Clamp((int)rarity, 0, owner.forgeCost.xpWonByRarity.Length - 1)];
    }

    /// Counts one more forge (on the main stat), which raises the next forge's cost.
    public void SetForgeCost()
    {
        forgedCount++;
        // Only the main stat is counted: Attack for weapons, Defense for anything else.
        int mainStat = (int)(type == EquipmentType.Weapon ? StatModifier.ModifierType.Attack : StatModifier.ModifierType.Defense);
        if (iteratorForge == null || iteratorForge.Length <= mainStat)
            Array.Resize(ref iteratorForge, Enum.GetValues(typeof(StatModifier.ModifierType)).Length);
        iteratorForge[mainStat]++;
    }

    /// <summary>
    /// The forge counters travel as a JSON string and the rarity as its int; userId comes from the
    /// loaded player profile.
    /// </summary>
    public UserEquipmentsS ConvertForServer()
    {
        return new UserEquipmentsS()
        {
            id = id,
            equipmentId = equipmentId,
            linkedSpirit = linkedSpiritId,
            userId = GameManager.instance.playerProfil.user.userId,
            modifier = statModifier,
            iteratorForge = JsonConvert.SerializeObject(iteratorForge),
            isNew = isNew,
            forgedCount = forgedCount,
            rarity = (int)rarity,
            forging = forging
        };
    }

    public UserEquipments GetOwner()
    {
        // Weapons belong to userWeapons and everything else to userShields; null while there is no
        // GameManager.
        if (GameManager.instance == null)
            return null;
        return type == EquipmentType.Weapon ? GameManager.instance.userWeapons : GameManager.instance.userShields;
    }
}
