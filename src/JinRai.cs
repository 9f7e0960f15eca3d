// Missing game type, written from its callers: item of JinRais (GameManager.JinraisItems), the design data of a jinrai.
// Values that change with the jinrai's level are arrays indexed by level - 1 (like handicapParametters).
using System;
using UnityEngine;

[Serializable]
public class JinRai : BaseC
{
    public int typeId;
    // Owner spirit of a signature jinrai, -1 for a jinrai any spirit can learn.
    public int spiritId = -1;
    // Doki points the jinrai costs (100 points = one doki bar).
    public float dokiCost;
    public int maxJinRaiLevel = 1;
    // Jinrai parchments to pay to learn it.
    public int unlockCost;
    public bool available = true;
    // Description text with %...Mod% placeholders (see VarStringInterpretor), also the key of its translation.
    public string description = string.Empty;

    public int[] powers = new int[0];
    public StatModifier[] statModifiers = new StatModifier[0];
    public StatModifier[] opponentStatModifiers = new StatModifier[0];

    // IHandicap type raised on the opponent (class name of the "Handicap" variant), with its parameters and duration per level.
    public string handicapType;
    public string[] handicapParametters = new string[0];
    public int[] handicapDurations = new int[0];

    public Sprite icon
    {
        get { return GetObject<Sprite>("icon"); }
    }

    public JinRaiCategory Category
    {
        get
        {
            JinRaiType type = GameManager.instance != null && GameManager.instance.JinraiTypes != null ? GameManager.instance.JinraiTypes.GetFromId(typeId) : null;
            return type != null ? type.category : JinRaiCategory.None;
        }
    }

    static int LevelIndex(int level, int length)
    {
        return Mathf.Clamp(level - 1, 0, Mathf.Max(0, length - 1));
    }

    public int GetPower(int level)
    {
        return powers != null && powers.Length > 0 ? powers[LevelIndex(level, powers.Length)] : 0;
    }

    public int GetHandicapDuration(int level)
    {
        return handicapDurations != null && handicapDurations.Length > 0 ? handicapDurations[LevelIndex(level, handicapDurations.Length)] : 0;
    }

    /// The modifier applied to the caster at that level (the same object each time: it keeps its application state).
    public StatModifier GetStatModifier(int level)
    {
        return GetLevelModifier(ref statModifiers, level);
    }

    /// The modifier applied to the opponent at that level.
    public StatModifier GetOpponentStatModifier(int level)
    {
        return GetLevelModifier(ref opponentStatModifiers, level);
    }

    StatModifier GetLevelModifier(ref StatModifier[] modifiers, int level)
    {
        if (modifiers == null || modifiers.Length == 0)
            modifiers = new StatModifier[Mathf.Max(1, maxJinRaiLevel)];
        int index = LevelIndex(level, modifiers.Length);
        if (modifiers[index] == null)
            modifiers[index] = new StatModifier();
        return modifiers[index];
    }

    /// Stats of the player's current equipment (weapon + shield + set bonus).
    public StatModifier GetFinalEquipmentStats()
    {
        StatModifier stats = null;
        GameManager gm = GameManager.instance;
        if (gm != null && gm.playerProfil != null && gm.playerProfil.user != null && gm.userSpirits != null)
        {
            UserSpirit spirit = gm.userSpirits.GetFromId(gm.playerProfil.user.spiritId);
            UserEquipment weapon = gm.userWeapons != null ? gm.userWeapons.GetCurrent(EquipmentType.Weapon, spirit) : null;
            UserEquipment shield = gm.userShields != null ? gm.userShields.GetCurrent(EquipmentType.Shield, spirit) : null;
            stats = (weapon != null ? weapon.statModifier : null) + (shield != null ? shield.statModifier : null);
            if (gm.equipmentSets != null)
                stats = stats + gm.equipmentSets.GetSetStats(weapon, shield);
        }
        return stats ?? new StatModifier();
    }

    /// Power range [min, max] at that level with the given equipment: the power raised by the category's power
    /// modifier (percent), times the reaction factors of the fight settings.
    public int[] GetJinRaiFinalPower(int level, StatModifier equipment)
    {
        int percent = 0;
        if (equipment != null)
        {
            switch (Category)
            {
                case JinRaiCategory.Attack: percent = equipment.jinraiAtkPowerModifier; break;
                case JinRaiCategory.Defense: percent = equipment.jinraiDefPowerModifier; break;
                case JinRaiCategory.Magic: percent = equipment.jinraiMagPowerModifier; break;
            }
        }
        float power = GetPower(level) * (100 + percent) / 100f;
        float min = 1f, max = 1f;
        GameSetting settings = GameManager.instance != null && GameManager.instance.gameSettings != null ? GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting") : null;
        if (settings != null)
        {
            min = (float)settings.GetSettingValue(FightSystemGameSetting.SettingsRef.reactOkMinFactor.ToString());
            max = (float)settings.GetSettingValue(FightSystemGameSetting.SettingsRef.reactOkMaxFactor.ToString());
        }
        return new int[] { Mathf.RoundToInt(power * min), Mathf.RoundToInt(power * max) };
    }

    /// Doki bars the jinrai costs with the player's equipment (cost modifiers are percents).
    public float GetFinalPercentDokiCost()
    {
        StatModifier equipment = GetFinalEquipmentStats();
        int percent = 0;
        switch (Category)
        {
            case JinRaiCategory.Attack: percent = equipment.dokiAtkCostModifier; break;
            case JinRaiCategory.Defense: percent = equipment.dokiDefCostModifier; break;
            case JinRaiCategory.Magic: percent = equipment.dokiMagCostModifier; break;
        }
        return dokiCost / 100f * Mathf.Max(0f, 1f + percent / 100f);
    }

    public string GetFullDescription(int level)
    {
        return VarStringInterpretor.Convert(TranslationManager.GetTranslationStatic(description, "Jinrais"), this, level);
    }

    /// Replaces %handicapParam<i>Mod% by the i-th handicap parameter of that level.
    public string ReplaceHandicapParamMod(string value, int level)
    {
        if (handicapParametters == null || handicapParametters.Length == 0 || string.IsNullOrEmpty(value))
            return value;
        string[] parameters = handicapParametters[LevelIndex(level, handicapParametters.Length)].Split(',');
        for (int i = 0; i < parameters.Length; i++)
            value = value.Replace("%handicapParam" + i + "Mod%", parameters[i].Trim());
        return value;
    }
}
