// Missing game type, written from its callers: the fight stats of each fighter (GameManager.statsManager):
// the spirit's base stats plus the modifiers applied during the fight (equipment, set bonus, jinrais; see StatModifier.Apply).
// Final values follow the formulas of the spirit screen (PhasePre0Manager.GetFinalSpirit*): flat modifiers,
// then percent modifiers; doki costs and jinrai powers are percent changes per jinrai category.
using System;
using UnityEngine;

[Serializable]
public class StatsManager
{
    // One entry per fighter: the sum of the modifiers applied to him (index = (int)Player).
    [NonSerialized]
    public StatModifier[] _modifierStats = new StatModifier[0];

    [NonSerialized]
    private SpiritStat[] _spiritStats = new SpiritStat[0];
    [NonSerialized]
    private UserSpirit[] _spirits = new UserSpirit[0];

    public void Init(int fighterCount)
    {
        _modifierStats = new StatModifier[fighterCount];
        _spiritStats = new SpiritStat[fighterCount];
        _spirits = new UserSpirit[fighterCount];
        for (int i = 0; i < fighterCount; i++)
            _modifierStats[i] = new StatModifier();
    }

    public void SetSpirit(UserSpirit userSpirit, SpiritStat spiritStat, Player player)
    {
        int index = (int)player;
        if (index >= _spiritStats.Length)
            Grow(index + 1);
        _spirits[index] = userSpirit;
        _spiritStats[index] = spiritStat;
    }

    private void Grow(int fighterCount)
    {
        // Only ever enlarges: the modifier array keeps its length if it is longer. New modifier
        // slots get an empty StatModifier, while spirit slots stay null.
        Array.Resize(ref _modifierStats, Math.Max(_modifierStats.Length, fighterCount));
        Array.Resize(ref _spiritStats, fighterCount);
        Array.Resize(ref _spirits, fighterCount);
        for (int i = 0; i < _modifierStats.Length; i++)
            if (_modifierStats[i] == null)
                _modifierStats[i] = new StatModifier();
    }

    /// The opponent's modifiers, as he sent them with his fight.
    public void InsertStatP2(StatModifier statModifier)
    {
        int index = (int)Player.Player2;
        // A null modifier, or a fighter index past the end, is ignored.
        if (statModifier != null && index < _modifierStats.Length)
            _modifierStats[index] = statModifier;
    }

    StatModifier Modifier(Player player)
    {
        int index = (int)player;
        // A missing entry gives a fresh zero modifier, which is not stored.
        return index < _modifierStats.Length && _modifierStats[index] != null ? _modifierStats[index] : new StatModifier();
    }

    SpiritStat Stat(Player player)
    {
        int index = (int)player;
        return index < _spiritStats.Length && _spiritStats[index] != null ? _spiritStats[index] : new SpiritStat();
    }

    public int GetFinalHealth(Player player)
    {
        // Never below 1: 200 health with +15 gives 230.
        return Mathf.Max(1, Mathf.RoundToInt(Stat(player).GetHealth() * (1f + Modifier(player).healthModifier / 100f)));
    }

    public float GetFinalAttack(Player player)
    {
        StatModifier mod = Modifier(player);
        // Flat modifier first, then percent: (50 + 10) * 1.2 = 72.
        return Mathf.Max(0f, (Stat(player).GetAttack() + mod.atkModifier) * ((mod.percentAtkModifier + 100) / 100f));
    }

    public float GetFinalDefense(Player player)
    {
        StatModifier mod = Modifier(player);
        return Mathf.Max(0f, (Stat(player).GetDefense() + mod.defModifier) * ((mod.percentDefModifier + 100) / 100f));
    }

    public int GetFinalDokiLevel(Player player)
    {
        // Floored at 0.
        return Mathf.Max(0, Stat(player).GetDokiLevel() + Modifier(player).dokiLvlModifier);
    }

    public float GetFinalDokiGen(Player player)
    {
        StatModifier mod = Modifier(player);
        // Unlike attack, the percent here scales only the flat modifier: base 2, +1 at +50% gives
        // 3.5.
        return Mathf.Max(0f, Stat(player).GetDokiGen() + mod.dokiGenModifier * ((mod.percentDokiGenModifier + 100) / 100f));
    }

    /// Multiplier of a jinrai's doki cost (its type's category decides which cost modifier applies).
    public float GetModifiedDokiCost(Player player, int jinraiTypeId)
    {
        StatModifier mod = Modifier(player);
        int percent = 0;
        switch (GetCategory(jinraiTypeId))
        {
            case JinRaiCategory.Attack: percent = mod.dokiAtkCostModifier; break;
            case JinRaiCategory.Defense: percent = mod.dokiDefCostModifier; break;
            case JinRaiCategory.Magic: percent = mod.dokiMagCostModifier; break;
        }
        // At -20 the cost multiplier is 0.8. At -100 or below it is 0, which makes the jinrai
        // free.
        return Mathf.Max(0f, 1f + percent / 100f);
    }

    /// A jinrai's power in percent of its base power (100 = unchanged) for that jinrai type.
    public int GetModifiedJinraiPower(Player player, int jinraiTypeId)
    {
        StatModifier mod = Modifier(player);
        int percent = 0;
        switch (GetCategory(jinraiTypeId))
        {
            case JinRaiCategory.Attack: percent = mod.jinraiAtkPowerModifier; break;
            case JinRaiCategory.Defense: percent = mod.jinraiDefPowerModifier; break;
            case JinRaiCategory.Magic: percent = mod.jinraiMagPowerModifier; break;
        }
        // +25 gives 125, and the result is never below 0.
        return Mathf.Max(0, 100 + percent);
    }

    /// Percent of the damage of that symbol the fighter resists (his spirit's resistance plus his modifiers).
    public int GetSymbolResistance(Player player, Symbol.SymbolType symbol)
    {
        int index = (int)player;
        Spirit spirit = index < _spirits.Length && _spirits[index] != null && GameManager.instance.spirits != null
            ? GameManager.instance.spirits.GetFromId(_spirits[index].spiritId) : null;
        StatModifier mod = Modifier(player);
        switch (symbol)
        {
            case Symbol.SymbolType.Rock: return (spirit != null ? spirit.rockRes : 0) + mod.rockRes;
            case Symbol.SymbolType.Paper: return (spirit != null ? spirit.paperRes : 0) + mod.paperRes;
            case Symbol.SymbolType.Scissors: return (spirit != null ? spirit.scissorsRes : 0) + mod.scissorsRes;
            // Other symbols resist nothing. The sum is not clamped, so it can exceed 100.
            default: return 0;
        }
    }

    static JinRaiCategory GetCategory(int jinraiTypeId)
    {
        JinRaiType type = GameManager.instance.JinraiTypes != null ? GameManager.instance.JinraiTypes.GetFromId(jinraiTypeId) : null;
        // An unknown type falls to None, so no modifier applies: the cost multiplier stays 1 and
        // the power 100.
        return type != null ? type.category : JinRaiCategory.None;
    }
}
