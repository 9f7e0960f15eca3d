/*
 * Computes a player's item level as a sum of weighted points. The weights are read from the
 * "PlayerILvlSettings" game setting. GetPlayerILvl resolves the current spirit from the profile's
 * spiritId, then adds rarity and max-stat points for the spirit's weapon and shield, points for
 * each filled jinrai slot, and level and invocation points for each jinrai in those slots. The
 * public rarity and jinrai helpers can also be called on their own.
 */
using UnityEngine;
using System.Collections.Generic;


public class ILvlCalculator
{
    /// <summary>
    /// Returns 0 and logs an error when gameManager is null. Throws NullReferenceException when no
    /// spirit matches the profile's spiritId. For example, weapon 10 + shield 8 + two filled slots
    /// at 5 each + jinrai points 7 gives 35.
    /// </summary>
    public static int GetPlayerILvl(GameManager gameManager)
    {
        int iLvl = 0;

        if (gameManager != null)
        {

            UserSpirit currentSpirit = gameManager.userSpirits.GetFromId(gameManager.playerProfil.user.spiritId);
            if (currentSpirit == null)
            {
                throw new System.NullReferenceException("Can't determine player level. Can't find current assigned spirit.");
            }
            else
            {
                // Equipment is found through the ids stored on the spirit. GetEquipmentILvl
                // returns 0 with a warning for a null item, so an unresolved weapon or shield adds
                // nothing to the total.
                UserEquipment currentWeapon = gameManager.userWeapons.GetFromId(currentSpirit.WeaponId);
                if (currentSpirit == null)
                {
                    throw new System.NullReferenceException("Can't determine player level. Can't find current assigned weapon.");
                }
                else
                {
                    iLvl += GetEquipmentILvl(gameManager, currentWeapon);
                }

                UserEquipment currentShield = gameManager.userShields.GetFromId(currentSpirit.ShieldId);
                if (currentSpirit == null)
                {
                    throw new System.NullReferenceException("Can't determine player level. Can't find current assigned shield.");
                }
                else
                {
                    iLvl += GetEquipmentILvl(gameManager, currentShield);
                }

                iLvl += GetJinraiSlotPoints(gameManager.gameSettings, currentSpirit);
                iLvl += GetSpiritJinraiPoints(gameManager, currentSpirit);
            }
        }
        else
        {
            Debug.LogError("ILvlCalculator:GetPlayerILvl: Can't determine playerLevel. NullReferenceException");
        }

        return iLvl;
    }

    /// <summary>
    /// Dispatches on the equipment type, and any type other than Weapon or Shield scores 0. The
    /// null equipment check is tested first, so when both arguments are null only the warning is
    /// logged.
    /// </summary>
    public static int GetEquipmentILvl(GameManager gameManager, UserEquipment userEquipment)
    {
        int iLvl = 0;
        if (gameManager != null && userEquipment != null)
        {
            switch (userEquipment.type)
            {
                case EquipmentType.Weapon:
                    iLvl = GetWeaponILvl(gameManager, userEquipment);
                    break;
                case EquipmentType.Shield:
                    iLvl = GetShieldILvl(gameManager, userEquipment);
                    break;
                default:
                    break;
            }
        }
        else
        {
            if (userEquipment == null)
            {
                Debug.LogWarning("ILvlCalculator:GetEquipmentILvl: Can't determine itemLevel. User equipment not found or base item");
            }
            else
            {
                Debug.LogError("ILvlCalculator:GetEquipmentILvl: Can't determine itemLevel. GameManager NullReferenceException");
            }
        }

        return iLvl;
    }

    /// <summary>
    /// Each modifier whose value equals exactly the maximum of its range earns MaxStatPoints. With
    /// MaxStatPoints 3 and two of four modifiers at maximum, the result is 6. A value one below the
    /// maximum earns nothing. This method has no null guard on gameSettings.
    /// </summary>
    static int GetEquipmentMaxStatsPoints(GameSettings gameSettings, UserEquipment userEquipment)
    {
        int iLvl = 0;

        int maxStatPoints = (int)gameSettings.GetSettingFromType("PlayerILvlSettings").GetSettingValue("MaxStatPoints");
        List<StatModifierStruct> modifiers = userEquipment.statModifier.GetStatsStruct();
        for (int i = 0; i < modifiers.Count; i++)
        {
            if (modifiers[i].statValue == userEquipment.GetModifierRange((StatModifier.ModifierType)modifiers[i].modifierType).maxRange)
            {
                iLvl += maxStatPoints;
            }
        }

        return iLvl;
    }

    static int GetShieldILvl(GameManager gameManager, UserEquipment userEquipment)
    {
        int iLvl = 0;

        // The base Equipment entry decides signature status: a spiritId above 0 counts as
        // signature, and this matters only for Legendary rarity.
        Equipment shield = gameManager.shields.GetFromId(userEquipment.equipmentId);

        iLvl = GetShieldRarityPoints(gameManager.gameSettings, userEquipment.rarity, shield.spiritId > 0);

        iLvl += GetEquipmentMaxStatsPoints(gameManager.gameSettings, userEquipment);

        return iLvl;
    }

    /// <summary>
    /// Returns 0 when settings are null or the rarity is not listed. Legendary is split into the
    /// Signature and Legendary keys.
    /// </summary>
    public static int GetShieldRarityPoints(GameSettings gameSettings, Rarity rarity, bool signature)
    {
        if (gameSettings == null)
        {
            return 0;
        }

        GameSetting playerILvlSettings = gameSettings.GetSettingFromType("PlayerILvlSettings");

        switch (rarity)
        {
            case Rarity.Useless:
                return (int)playerILvlSettings.GetSettingValue("UselessShieldPoints");
            case Rarity.Common:
                return (int)playerILvlSettings.GetSettingValue("CommonShieldPoints");
            case Rarity.Rare:
                return (int)playerILvlSettings.GetSettingValue("RareShieldPoints");
            case Rarity.Fantastic:
                return (int)playerILvlSettings.GetSettingValue("FantasticShieldPoints");
            case Rarity.Legendary:
                if (signature)
                {
                    return (int)playerILvlSettings.GetSettingValue("SignatureShieldPoints");
                }
                else
                {
                    return (int)playerILvlSettings.GetSettingValue("LegendaryShieldPoints");
                }
            default:
                return 0;
        }

    }

    private static int GetWeaponILvl(GameManager gameManager, UserEquipment userEquipment)
    {
        int iLvl = 0;

        Equipment weapon = gameManager.weapons.GetFromId(userEquipment.equipmentId);

        iLvl = GetWeaponRarityPoints(gameManager.gameSettings, userEquipment.rarity, weapon.spiritId > 0);

        iLvl += GetEquipmentMaxStatsPoints(gameManager.gameSettings, userEquipment);

        return iLvl;
    }

    /// <summary>
    /// Mirrors GetShieldRarityPoints, but reads the "Hammer" keys.
    /// </summary>
    public static int GetWeaponRarityPoints(GameSettings gameSettings, Rarity rarity, bool signature)
    {
        if (gameSettings == null)
        {
            return 0;
        }

        GameSetting playerILvlSettings = gameSettings.GetSettingFromType("PlayerILvlSettings");

        switch (rarity)
        {
            case Rarity.Useless:
                return (int)playerILvlSettings.GetSettingValue("UselessHammerPoints");
            case Rarity.Common:
                return (int)playerILvlSettings.GetSettingValue("CommonHammerPoints");
            case Rarity.Rare:
                return (int)playerILvlSettings.GetSettingValue("RareHammerPoints");
            case Rarity.Fantastic:
                return (int)playerILvlSettings.GetSettingValue("FantasticHammerPoints");
            case Rarity.Legendary:
                if (signature)
                {
                    return (int)playerILvlSettings.GetSettingValue("SignatureHammerPoints");
                }
                else
                {
                    return (int)playerILvlSettings.GetSettingValue("LegendaryHammerPoints");
                }
            default:
                return 0;
        }
    }

    /// <summary>
    /// Each slot whose id is not -1 earns JinraiSlotPoints, so at most three times that value. With
    /// 4 points and slots {12, -1, 7}, the result is 8.
    /// </summary>
    static int GetJinraiSlotPoints(GameSettings gameSettings, UserSpirit userSpirit)
    {
        int iLvl = 0;

        int jinraiSlotPoints = (int)gameSettings.GetSettingFromType("PlayerILvlSettings").GetSettingValue("JinraiSlotPoints");
        iLvl += userSpirit.jinraiIdSlot1 != -1 ? jinraiSlotPoints : 0;
        iLvl += userSpirit.jinraiIdSlot2 != -1 ? jinraiSlotPoints : 0;
        iLvl += userSpirit.jinraiIdSlot3 != -1 ? jinraiSlotPoints : 0;

        return iLvl;
    }

    /// <summary>
    /// Returns 0 when either argument is null. Reads both weights once, then scores only the slots
    /// whose id is not -1.
    /// </summary>
    public static int GetSpiritJinraiPoints(GameManager gameManager, UserSpirit userSpirit)
    {
        int iLvl = 0;

        if (gameManager == null || userSpirit == null)
        {
            return iLvl;
        }

        int jinraiLevelPoints = (int)gameManager.gameSettings.GetSettingFromType("PlayerILvlSettings").GetSettingValue("JinraiLevelPoints");
        int invocationPoints = (int)gameManager.gameSettings.GetSettingFromType("PlayerILvlSettings").GetSettingValue("JinraiInvocationPoints");

        if (userSpirit.jinraiIdSlot1 != -1)
        {
            iLvl += GetJinraiPoints(userSpirit.jinraiIdSlot1, gameManager.JinraisCodex, gameManager.JinraisItems, jinraiLevelPoints, invocationPoints);
        }
        if (userSpirit.jinraiIdSlot2 != -1)
        {
            iLvl += GetJinraiPoints(userSpirit.jinraiIdSlot2, gameManager.JinraisCodex, gameManager.JinraisItems, jinraiLevelPoints, invocationPoints);
        }
        if (userSpirit.jinraiIdSlot3 != -1)
        {
            iLvl += GetJinraiPoints(userSpirit.jinraiIdSlot3, gameManager.JinraisCodex, gameManager.JinraisItems, jinraiLevelPoints, invocationPoints);
        }

        return iLvl;
    }

    /// <summary>
    /// Level 1 contributes nothing because of the minus one. A base jinrai with spiritId &lt;= 0
    /// also earns invocationPoints. For example, level 4, levelPoints 2, invocation 5 and spiritId
    /// 0 give 6 + 5 = 11. An id missing from the codex scores 0.
    /// </summary>
    static int GetJinraiPoints(int spiritJinraiId, UserJinRais jinraiCodex, JinRais jinraiItems, int jinraiLevelPoints, int invocationPoints)
    {
        int iPoints = 0;

        UserJinRai userJinrai = jinraiCodex.GetFromId(spiritJinraiId);
        if (userJinrai != null)
        {
            iPoints += (userJinrai.level - 1) * jinraiLevelPoints;
            JinRai jinraiElement = jinraiItems.GetFromId(userJinrai.jinRaiId);
            if (jinraiElement != null)
            {
                if (jinraiElement.spiritId <= 0)
                {
                    iPoints += invocationPoints;
                }
            }
        }

        return iPoints;

    }
}
