// Missing game type, written from its callers: the damage bookkeeping of a fight (FighterManager.LifeManager).
// FightInterpretor saves each slot's actions (SaveHurt); when the fighters start that slot's animations the
// damage is worked out from the fighters' current stats (CalculateHurt) and stored in each LifeFighter's slot
// table; the hits of the animations then take it off the life bar (StartHurt / NextHurt, see LifeFighter).
//   hit = (attack + attack jinrai power) x attacker's damage factor x (1 - defender's resistance to the attacker's symbol %)
//         - defence x defender's damage factor when he defends (Def, shield...); a blocked hit is stored as 1 (shown as 0).
//   a magic jinrai heals its caster by its power (a negative hurt).
using System.Collections.Generic;
using UnityEngine;

public class LifeManager
{
    public FighterManager manager;

    private float _subComboScaleDown;
    private float _hideComboTime;

    private class SlotHurt
    {
        public SpiritAnimation.Actions[] actions;
        public float[] damageFactors;
        public UserJinRai[] jinrais;
        public Symbol.SymbolType[] symbols;
        public bool calculated;
    }

    private readonly List<SlotHurt> _slots = new List<SlotHurt>();
    private readonly int[] _hurtSlot = new int[2];
    private readonly int[] _hurtTimes = new int[2];

    public LifeManager(FighterManager manager, float subComboScaleDown, float hideComboTime)
    {
        this.manager = manager;
        _subComboScaleDown = subComboScaleDown;
        _hideComboTime = hideComboTime;
    }

    /// A new fight: forget the saved slots and the fighters' damage and combo tables.
    public void Reset()
    {
        _slots.Clear();
        if (manager == null || manager.Fighters == null)
            return;
        foreach (Fighter fighter in manager.Fighters)
        {
            if (fighter != null)
                fighter.LifeFighter.Reset();
        }
    }

    /// Saves the outcome of the next fight slot (actions after FightInterpretor's decoding, reaction factors, jinrais, symbols).
    public void SaveHurt(SpiritAnimation.Actions actionP1, SpiritAnimation.Actions actionP2, float damageFactorP1, float damageFactorP2,
        UserJinRai jinraiP1, UserJinRai jinraiP2, Symbol.SymbolType symbolP1, Symbol.SymbolType symbolP2)
    {
        _slots.Add(new SlotHurt
        {
            actions = new[] { actionP1, actionP2 },
            damageFactors = new[] { damageFactorP1, damageFactorP2 },
            jinrais = new[] { jinraiP1, jinraiP2 },
            symbols = new[] { symbolP1, symbolP2 }
        });
    }

    /// Works out the damage of a saved slot once (both fighters call it when their animation of the slot starts).
    public void CalculateHurt(int slot)
    {
        if (slot < 0 || slot >= _slots.Count || _slots[slot].calculated || manager == null || manager.Fighters.Length < 2)
            return;
        SlotHurt hurt = _slots[slot];
        hurt.calculated = true;

        Fighter[] fighters = manager.Fighters;
        StatsManager stats = GameManager.instance.statsManager;
        int[] heal = new int[2], jinraiDef = new int[2], jinraiAtk = new int[2];

        for (int i = 0; i < 2; i++)
        {
            fighters[i].LifeFighter.StartSaving(slot);
            fighters[i].LifeFighter.CheckDefenseEnded();
        }

        for (int i = 0; i < 2; i++)
        {
            UserJinRai userJinrai = hurt.jinrais[i];
            JinRai jinrai = userJinrai != null ? GameManager.instance.JinraisItems.GetFromId(userJinrai.jinRaiId) : null;
            if (jinrai == null)
                continue;
            float power = stats.GetModifiedJinraiPower(fighters[i].Player, jinrai.typeId) / 100f;
            LifeFighter.GetJinRaiBonus(userJinrai, fighters[i], out heal[i], out jinraiDef[i], out jinraiAtk[i], fighters[i].Player, 1f);
            heal[i] = Mathf.RoundToInt(heal[i] * power);
            jinraiAtk[i] = Mathf.RoundToInt(jinraiAtk[i] * power);

            fighters[i].LifeFighter.SetJinraiSlot(jinrai, userJinrai.level, slot, jinraiDef[i]);
            fighters[i].LifeFighter.ApplyJinrai(jinrai, userJinrai.level);
            ApplyCurrentHealth(fighters[i], jinrai.GetStatModifier(userJinrai.level));
            ApplyCurrentHealth(fighters[1 - i], jinrai.GetOpponentStatModifier(userJinrai.level));
        }

        float[] damage = new float[2];
        bool[] hit = new bool[2];
        for (int i = 0; i < 2; i++)
        {
            int j = 1 - i;
            if (IsAttack(hurt.actions[i]))
            {
                float attack = (stats.GetFinalAttack(fighters[i].Player) + jinraiAtk[i]) * hurt.damageFactors[i];
                attack *= 1f - Mathf.Clamp(stats.GetSymbolResistance(fighters[j].Player, hurt.symbols[i]), 0, 100) / 100f;
                float defense = IsDefense(hurt.actions[j]) ? stats.GetFinalDefense(fighters[j].Player) * hurt.damageFactors[j] : 0f;
                damage[j] += Mathf.Max(0f, attack - defense);
                hit[j] = true;
            }
            if (hurt.actions[i] == SpiritAnimation.Actions.JinRaiMag)
                damage[i] -= heal[i];
        }

        for (int i = 0; i < 2; i++)
        {
            int j = 1 - i;
            int points = Mathf.RoundToInt(damage[i]);
            if (hit[i] && points <= 1)
                points = 1;
            if (points != 0)
                fighters[i].LifeFighter.AddHurtAt(points, slot);

            if (hit[i] && points > 1)
            {
                fighters[j].LifeFighter.AddComboIncrement();
                fighters[j].LifeFighter.SaveCombo(slot);
                fighters[i].LifeFighter.BreakCombo();
            }
            fighters[i].LifeFighter.SaveLastAction(fighters[j], hurt.actions[i]);
        }

        for (int i = 0; i < 2; i++)
            fighters[i].LifeFighter.EndSaving(slot);
    }

    /// The fighter starts taking the hits of a slot (hurtTimes hits; the last one is the strongest).
    public void StartHurt(int hurtTimes, Player player, int slot)
    {
        int index = (int)player;
        _hurtSlot[index] = slot;
        _hurtTimes[index] = Mathf.Max(1, hurtTimes);
        manager.Fighters[index].LifeFighter.StartHurt(slot, _hurtTimes[index], OnOpponentHit);
    }

    /// The next hit of the slot started by StartHurt.
    public void NextHurt(Player player)
    {
        int index = (int)player;
        manager.Fighters[index].LifeFighter.NextHurt(_hurtSlot[index], _hurtTimes[index], OnOpponentHit);
    }

    // Each hit the local player lands counts in the hit counter.
    private void OnOpponentHit()
    {
        if (ComboManager.Instance != null)
            ComboManager.Instance.AddSubCombo();
    }

    private static void ApplyCurrentHealth(Fighter fighter, StatModifier modifier)
    {
        if (modifier == null)
            return;
        if (modifier.percentCurHealthModifier != 0)
            fighter.LifeFighter.AddCurrentLife(modifier.percentCurHealthModifier);
        if (modifier.curHealthModifier != 0)
            fighter.LifeFighter.AddCurrentLife(modifier.curHealthModifier, false);
    }

    private static bool IsAttack(SpiritAnimation.Actions action)
    {
        switch (action)
        {
            case SpiritAnimation.Actions.AtkOk:
            case SpiritAnimation.Actions.AtkNok:
            case SpiritAnimation.Actions.Atk:
            case SpiritAnimation.Actions.ShougekiAtk:
            case SpiritAnimation.Actions.EqOk:
            case SpiritAnimation.Actions.JinRaiAtk:
            case SpiritAnimation.Actions.JinRaiClass:
            case SpiritAnimation.Actions.Hammer:
                return true;
            default:
                return false;
        }
    }

    private static bool IsDefense(SpiritAnimation.Actions action)
    {
        switch (action)
        {
            case SpiritAnimation.Actions.Def:
            case SpiritAnimation.Actions.ShougekiDef:
            case SpiritAnimation.Actions.JinRaiDef:
            case SpiritAnimation.Actions.Shield:
                return true;
            default:
                return false;
        }
    }
}
