// Missing game type, written from its callers: a set of stat changes (equipment stats, set bonuses, jinrai effects).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds additive stat changes that can be summed, subtracted and shown. Accumulate and the +
/// operator add them field by field. In a fight, Apply adds this modifier into the player's running
/// total in statsManager._modifierStats. It remembers that exact object, the slot and the player,
/// so Remove can subtract from the same place. ResetApplication removes a temporary modifier once
/// the current slot leaves its span, and temporary ones also switch buff or debuff icons on the
/// fighter's life bar. GetStatsStruct and GetStatsString list the non-zero stats for screens.
/// </summary>
[Serializable]
public class StatModifier
{
    /// <summary>
    /// Values matter: GetStatsStruct walks Enum.GetValues in value order, and StatModifierStruct
    /// uses the int value as ID, so reordering changes both list order and IDs.
    /// </summary>
    public enum ModifierType
    {
        None,
        Attack,
        Defense,
        Health,
        CurHealth,
        PercentCurHealth,
        DokiLvl,
        DokiGen,
        DokiAtkCost,
        DokiDefCost,
        DokiMagCost,
        JRAtkPow,
        JRDefPow,
        JRMagPow,
        RockRes,
        PaperRes,
        ScissorsRes
    }

    public int atkModifier;
    /// <summary>
    /// The three percent fields have no ModifierType. GetStat, SetStat, GetStatsStruct and the
    /// life-bar icons skip them; only Accumulate and GetStatsString's percent lines read them.
    /// </summary>
    public int percentAtkModifier;
    public int defModifier;
    public int percentDefModifier;
    public int healthModifier;
    public int curHealthModifier;
    public int percentCurHealthModifier;
    public int dokiLvlModifier;
    public int dokiGenModifier;
    public int percentDokiGenModifier;
    public int dokiAtkCostModifier;
    public int dokiDefCostModifier;
    public int dokiMagCostModifier;
    public int jinraiAtkPowerModifier;
    public int jinraiDefPowerModifier;
    public int jinraiMagPowerModifier;
    public int rockRes;
    public int paperRes;
    public int scissorsRes;

    // Fight slots during which a temporary modifier lasts (an Instant one lasts fightSlotEnd slots).
    public int fightSlotStart;
    public int fightSlotEnd;
    // Permanent: stays for the whole fight (equipment); Instant: counted from the slot where it is applied.
    public bool Permanent;
    public bool Instant;

    // Where the modifier is applied (not saved: a loaded modifier is not applied).
    [NonSerialized] private bool _applied;
    /// <summary>
    /// Stored as short. Apply's default slot of -1 makes AppliedSlot read -1 even while applied.
    /// </summary>
    [NonSerialized] private short _appliedSlot;
    [NonSerialized] private int _appliedPlayer;
    /// <summary>
    /// The very totals object the values were added to, so Remove still subtracts from it after a
    /// new fight has made a new one.
    /// </summary>
    [NonSerialized] private StatModifier _appliedTo;

    /// The fight slot where this modifier was last applied, -1 if it is not applied.
    [JsonIgnore]
    public short AppliedSlot { get { return _applied ? _appliedSlot : (short)-1; } }

    /// <summary>
    /// Instant: fightSlotEnd itself is the length; otherwise end minus start. Start 2 and end 5
    /// give 3 slots; an Instant with end 3 also gives 3.
    /// </summary>
    [JsonIgnore]
    public int Duration { get { return Instant ? fightSlotEnd : fightSlotEnd - fightSlotStart; } }

    public int GetStat(ModifierType type)
    {
        switch (type)
        {
            case ModifierType.Attack: return atkModifier;
            case ModifierType.Defense: return defModifier;
            case ModifierType.Health: return healthModifier;
            case ModifierType.CurHealth: return curHealthModifier;
            case ModifierType.PercentCurHealth: return percentCurHealthModifier;
            case ModifierType.DokiLvl: return dokiLvlModifier;
            case ModifierType.DokiGen: return dokiGenModifier;
            case ModifierType.DokiAtkCost: return dokiAtkCostModifier;
            case ModifierType.DokiDefCost: return dokiDefCostModifier;
            case ModifierType.DokiMagCost: return dokiMagCostModifier;
            case ModifierType.JRAtkPow: return jinraiAtkPowerModifier;
            case ModifierType.JRDefPow: return jinraiDefPowerModifier;
            case ModifierType.JRMagPow: return jinraiMagPowerModifier;
            case ModifierType.RockRes: return rockRes;
            case ModifierType.PaperRes: return paperRes;
            case ModifierType.ScissorsRes: return scissorsRes;
            // None gives 0, like the percent fields, which have no type.
            default: return 0;
        }
    }

    public void SetStat(ModifierType type, int value)
    {
        switch (type)
        {
            case ModifierType.Attack: atkModifier = value; break;
            case ModifierType.Defense: defModifier = value; break;
            case ModifierType.Health: healthModifier = value; break;
            case ModifierType.CurHealth: curHealthModifier = value; break;
            case ModifierType.PercentCurHealth: percentCurHealthModifier = value; break;
            case ModifierType.DokiLvl: dokiLvlModifier = value; break;
            case ModifierType.DokiGen: dokiGenModifier = value; break;
            case ModifierType.DokiAtkCost: dokiAtkCostModifier = value; break;
            case ModifierType.DokiDefCost: dokiDefCostModifier = value; break;
            case ModifierType.DokiMagCost: dokiMagCostModifier = value; break;
            case ModifierType.JRAtkPow: jinraiAtkPowerModifier = value; break;
            case ModifierType.JRDefPow: jinraiDefPowerModifier = value; break;
            case ModifierType.JRMagPow: jinraiMagPowerModifier = value; break;
            case ModifierType.RockRes: rockRes = value; break;
            case ModifierType.PaperRes: paperRes = value; break;
            // None is ignored.
            case ModifierType.ScissorsRes: scissorsRes = value; break;
        }
    }

    /// Sets the stat of the range's type, kept inside the range.
    public static void SetStat(StatModifierRange range, ref StatModifier statModifier, int value)
    {
        if (statModifier == null)
            statModifier = new StatModifier();
        // Clamps between the smaller and larger bound whatever their order: min 10, max 2 and
        // value 15 give 10. A null modifier is replaced through the ref.
        statModifier.SetStat(range.modifierType, Mathf.Clamp(value, Mathf.Min(range.minRange, range.maxRange), Mathf.Max(range.minRange, range.maxRange)));
    }

    /// Adds (sign 1) or removes (sign -1) another modifier's values to this one.
    public void Accumulate(StatModifier other, int sign = 1)
    {
        if (other == null)
            return;
        // Sign -1 undoes an earlier add exactly, provided other's values did not change in
        // between.
        atkModifier += sign * other.atkModifier;
        percentAtkModifier += sign * other.percentAtkModifier;
        defModifier += sign * other.defModifier;
        percentDefModifier += sign * other.percentDefModifier;
        healthModifier += sign * other.healthModifier;
        curHealthModifier += sign * other.curHealthModifier;
        percentCurHealthModifier += sign * other.percentCurHealthModifier;
        dokiLvlModifier += sign * other.dokiLvlModifier;
        dokiGenModifier += sign * other.dokiGenModifier;
        percentDokiGenModifier += sign * other.percentDokiGenModifier;
        dokiAtkCostModifier += sign * other.dokiAtkCostModifier;
        dokiDefCostModifier += sign * other.dokiDefCostModifier;
        dokiMagCostModifier += sign * other.dokiMagCostModifier;
        jinraiAtkPowerModifier += sign * other.jinraiAtkPowerModifier;
        jinraiDefPowerModifier += sign * other.jinraiDefPowerModifier;
        jinraiMagPowerModifier += sign * other.jinraiMagPowerModifier;
        rockRes += sign * other.rockRes;
        paperRes += sign * other.paperRes;
        scissorsRes += sign * other.scissorsRes;
    }

    public StatModifier Clone()
    {
        // MemberwiseClone copies every field. Clearing _applied and _appliedTo makes the copy read
        // as unapplied (AppliedSlot -1), so its Remove leaves the original's totals alone.
        StatModifier copy = (StatModifier)MemberwiseClone();
        copy._applied = false;
        copy._appliedTo = null;
        return copy;
    }

    /// Sum of two modifiers (null when both are null).
    public static StatModifier operator +(StatModifier x, StatModifier y)
    {
        if (x == null && y == null)
            return null;
        // With one null operand, the result is a new copy of the other's values; the result is
        // never applied.
        StatModifier sum = new StatModifier();
        sum.Accumulate(x);
        sum.Accumulate(y);
        return sum;
    }

    /// Adds this modifier to the player's fight modifiers (StatsManager), from the given fight slot.
    public void Apply(Player player, int fightSlot = -1)
    {
        StatModifier total = GetFightTotal((int)player);
        // Null when there is no GameManager or statsManager, or the player index is outside the
        // totals array. The modifier then stays unapplied.
        if (total == null)
            return;
        // A temporary effect used again while it lasts starts over instead of stacking.
        if (_applied && !Permanent)
            Remove();
        // A Permanent modifier is not removed first, so each Apply adds it again.
        total.Accumulate(this);
        _appliedTo = total;
        _applied = true;
        _appliedSlot = (short)fightSlot;
        _appliedPlayer = (int)player;
        // ShowState returns at once for Permanent modifiers, so only temporary ones show icons.
        ShowState(true);
    }

    /// Takes a temporary modifier back off once its duration is over (or a new fight has begun).
    public void ResetApplication()
    {
        if (!_applied || Permanent)
            return;
        // Without a FightSystem, int.MaxValue is past any end, so the modifier is removed. Applied
        // at slot 4 with Duration 3, it stays for slots 4 to 6, and it goes at slot 7 or at any
        // slot below 4 once a new fight restarts the count.
        int currentSlot = FightSystem.instance != null ? FightSystem.instance.CurrentSlot : int.MaxValue;
        if (currentSlot < _appliedSlot || currentSlot >= _appliedSlot + Duration)
            Remove();
    }

    void Remove()
    {
        // The totals it was added to (those of an older fight are no longer read).
        if (_appliedTo != null)
            _appliedTo.Accumulate(this, -1);
        // Icons are turned off only while that object is still the player's current total, that
        // is, in the same fight.
        if (_appliedTo != null && _appliedTo == GetFightTotal(_appliedPlayer))
            ShowState(false);
        // Cleared after ShowState, which does nothing once _applied is false.
        _applied = false;
        _appliedTo = null;
    }

    static StatModifier GetFightTotal(int player)
    {
        if (GameManager.instance == null || GameManager.instance.statsManager == null)
            return null;
        StatModifier[] totals = GameManager.instance.statsManager._modifierStats;
        if (totals == null || player < 0 || player >= totals.Length)
            return null;
        // Creates a missing entry, so Apply always has a total to add into.
        if (totals[player] == null)
            totals[player] = new StatModifier();
        return totals[player];
    }

    // Temporary effects are shown as buff/debuff icons on the player's life bar.
    void ShowState(bool active)
    {
        if (Permanent || !_applied || FighterManager.instance == null || FighterManager.instance.Fighters == null || _appliedPlayer >= FighterManager.instance.Fighters.Length)
            return;
        Fighter fighter = FighterManager.instance.Fighters[_appliedPlayer];
        if (fighter == null || fighter.barAnimator == null)
            return;
        foreach (StatModifierStruct stat in GetStatsStruct())
        {
            // The third argument is true for a negative change to a doki cost and for a positive
            // change to any other stat.
            bool isCost = stat.modifierType == ModifierType.DokiAtkCost || stat.modifierType == ModifierType.DokiDefCost || stat.modifierType == ModifierType.DokiMagCost;
            // Each icon gets the modifier's Duration.
            fighter.barAnimator.SetState(stat.modifierType, active, isCost ? stat.statValue < 0 : stat.statValue > 0, stat.statString, Duration);
        }
    }

    /// The non-zero stats, one entry each (ID = the stat type's index, as used by UserEquipment.iteratorForge).
    public List<StatModifierStruct> GetStatsStruct()
    {
        List<StatModifierStruct> stats = new List<StatModifierStruct>();
        // In enum value order, skipping None and zeros: attack 5, defence 0 and rock resistance -2
        // give two entries, Attack then RockRes.
        foreach (ModifierType type in Enum.GetValues(typeof(ModifierType)))
        {
            int value = GetStat(type);
            if (type == ModifierType.None || value == 0)
                continue;
            stats.Add(new StatModifierStruct(type, value));
        }
        return stats;
    }

    /// One line per non-zero stat.
    public string GetStatsString()
    {
        StringBuilder text = new StringBuilder();
        foreach (StatModifierStruct stat in GetStatsStruct())
        {
            if (text.Length > 0)
                text.Append('\n');
            text.Append(stat.statString);
        }
        // Percent lines always follow the flat ones, in attack, defence, doki generation order.
        // With atkModifier 5 and percentAtkModifier 10, the flat attack line comes first and "+10%
        // Attack" follows.
        AppendPercent(text, percentAtkModifier, "Attack");
        AppendPercent(text, percentDefModifier, "Defense");
        AppendPercent(text, percentDokiGenModifier, "Doki Generation");
        return text.ToString();
    }

    static void AppendPercent(StringBuilder text, int value, string name)
    {
        if (value == 0)
            return;
        if (text.Length > 0)
            text.Append('\n');
        // Negative values carry their own minus sign; zero was skipped above.
        text.Append((value > 0 ? "+" : string.Empty) + value + "% " + name);
    }
}
