/*
 * Builds a bot's FighterInfo from a parameter array and the human player's FighterInfo, which
 * scales level, rank, equipment rarity and jinrai choices. GenerateBaseProfil runs the steps in
 * order. First GenerateBaseUser makes the UserNetwork, then GenerateBaseUserSpirit picks the
 * spirit and writes its id back into that user. GenerateBaseUserJinrais then draws from that
 * spirit's jinrais, and GenerateBaseUserEquipement picks weapon and shield. In most slots -1 asks
 * for a random pick and other values are used as given. The private helpers split an item-level
 * point budget between equipment and jinrais and turn points into rarities and levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cette classe s'occupe de gérer les enveloppes par défaut des IA pour leur équipement, skills, points etc.
/// 
/// Elle se mets à jour au fur et à mesure des ajouts de systèmes de points dans le projet
/// et gère la création de profils pour les IA (Main et les classes enfants)
/// </summary>
public class IABaseProfil
{
    /// <summary>
    /// Matches ILvlCalculator.GetWeaponRarityPoints and GetShieldRarityPoints, so GetHighestType
    /// can price either equipment type through one variable.
    /// </summary>
    private delegate int GetRarityPoints(GameSettings gameSettings, Rarity rarity, bool signature);

    public static FighterInfo GenerateBaseProfil(FighterInfo playerInfo, object[] parametters)
    {
        // Order matters: the spirit step sets user.spiritId, which the jinrai step reads to get
        // that spirit's jinrais.
        UserNetwork user = GenerateBaseUser(playerInfo, parametters);
        // The player's slots may hold null; only non-null ones shape the bot's counter categories.
        UserJinRai[] playerJins = new UserJinRai[]{ playerInfo.jinrai1, playerInfo.jinrai2, playerInfo.jinrai3 };
        UserSpirit spirit = GenerateBaseUserSpirit(ref user, parametters);
        UserJinRai[] jinrais = GenerateBaseUserJinrais(ref user, parametters, playerInfo.user.level.Level, playerJins);
        UserEquipment[] equipments = GenerateBaseUserEquipement(parametters, spirit.spiritId, playerInfo.weapon, playerInfo.shield);

        return new FighterInfo(user, spirit, jinrais[0], jinrais[1], jinrais[2], equipments[0], equipments[1]);
    }

    protected static UserNetwork GenerateBaseUser(FighterInfo player, object[] parametters)
    {
        UserNetwork user = new UserNetwork();
        user.userId = -1;
        user.creator = false;
        // A null or empty name in slot 0 is replaced by a generated pseudo.
        user.userName = string.IsNullOrEmpty((string)parametters[0]) ? NameGenerator.GenerateRandomMarkovPseudo() : (string)parametters[0];
        user.title = string.Empty;

        int lvl = 1;
        // Slot 1 is either a boxed int used as the level, or an int[]{low, high} offset from the
        // player's level. Example: player level 20 with {-2, 5}: 5 - 20 is negative, so the level
        // becomes 20 + Random.Range(-2, 5), i.e. 18 to 24 since the int upper bound is exclusive.
        // At player level 3 the same offsets give Random.Range(1, 8), i.e. 1 to 7. From player
        // level 50 up the bot keeps the player's level.
        if (parametters[1].GetType() == typeof(int)) // valeur fixe
            lvl = (int)parametters[1];
        else // Playerlevel +- int[]{-x, +y}
        {
            int[] thresholds = (int[])parametters[1];
            lvl = player.user.level.Level;
            if (lvl < 50)
            {
                if (thresholds[1] - lvl >= 0)
                    lvl = UnityEngine.Random.Range(1, player.user.level.Level + thresholds[1]);
                else
                    lvl += UnityEngine.Random.Range(thresholds[0], thresholds[1]);
            }
        }
        // A negative offset can push the level to zero or below; it is raised to 1 here.
        if (lvl <= 0) lvl = 1;
        user.level = new PlayerLevelMgr(lvl);
        // Adds a random 0 to 0.99 fraction through AddXpPercent, placing the bot somewhere inside
        // its level.
        user.level.AddXpPercent(UnityEngine.Random.Range(0f, 0.99f));

        // Rank & Stats
        user.stats = (StatS)player.user.stats.Clone();
        // Stats start as a clone of the player's; only the rank is replaced afterwards.
        int rank = 0;
        // Same fixed-or-offset rule as the level, but with no level-50 cutoff and a lower bound of
        // 0: with player rank 10 and {-3, 4}, 4 - 10 is negative, giving 10 + Random.Range(-3, 4),
        // i.e. 7 to 13.
        if (parametters[2].GetType() == typeof(int)) // valeur fixe
            rank = (int)parametters[2];
        else // playerRank +- int[]{-x, +y}
        {
            int[] thresholds = (int[])parametters[2];
            rank = user.stats.Rank;
            if (thresholds[1] - rank >= 0)
                rank = UnityEngine.Random.Range(0, user.stats.Rank + thresholds[1]);
            else
                rank += UnityEngine.Random.Range(thresholds[0], thresholds[1]);
        }
        user.stats.Rank = rank;

        // Passif aléatoire
        if ((int)parametters[3] == 0)
            user.passiveId = -1;
        else
            user.passiveId = ((int)parametters[3] == -1) ? GameManager.instance.passiveBonuses.GetRandomPassive().id : (int)parametters[3];

        // -1 placeholders: spiritId is overwritten by GenerateBaseUserSpirit, while energy, gems
        // and battle points stay -1 for the bot.
        user.spiritId = -1;
        user.playerState = PlayerState.Offline;
        user.energy = -1;
        user.gems = -1;
        user.battlePoint = -1;

        // Avtar aléatoire
        user.avatarId = ((int)parametters[4] == -1) ? GameManager.instance.avatars.GetRandomAvatar(true).id : (int)parametters[4];

        return user;
    }

    protected static UserSpirit GenerateBaseUserSpirit(ref UserNetwork user, object[] parametters)
    {
        // Slot 5: -1 picks a random spirit, any other value is looked up as an id.
        Spirit spirit = ((int)parametters[5] == -1) ? GameManager.instance.spirits.GetRandomSpirit(null) : GameManager.instance.spirits.GetFromId((int)parametters[5]);

        UserSpirit uSpirit = new UserSpirit();
        // The jinrai affinity is always random, whatever the profile holds.
        uSpirit.jinRaiAffinity = GameManager.instance.JinraiTypes.GetRandomType().id;
        uSpirit.spiritId = spirit.id;
        uSpirit.id = -1;
        uSpirit.name = spirit.name;
        // Slot 6: -1 means the skin is chosen below; any other value is kept as the skin id.
        uSpirit.selectedSkin = (int)parametters[6];

        if (uSpirit.selectedSkin == -1)
        {
            List<SpiritSkin> skins = GameManager.instance.spiritSkins.GetSpiritSkins(uSpirit.spiritId, true);
            // Entry 0 is -1, the no-skin choice, followed by the spirit's skins. Random.Range(0,
            // 100) yields 0–99, so the bot keeps -1 95% of the time; in the other 5% it draws from
            // the whole array, which can again give -1.
            int[] skinIds = new int[skins.Count + 1];
            skinIds[0] = -1;
            for (int i = 1; i < skinIds.Length; i++)
                skinIds[i] = skins[i - 1].id;

            bool t = (UnityEngine.Random.Range(0, 100) < 95);

            if (t)
                uSpirit.selectedSkin = skinIds[0];
            else
                uSpirit.selectedSkin = skinIds.GetRandomItem();
        }

        // Written through ref so GenerateBaseUserJinrais sees the chosen spirit.
        user.spiritId = spirit.id;

        return uSpirit;
    }

    private static UserEquipment[] GenerateBaseUserEquipement(object[] parametters, int spiritId, UserEquipment playerWeapon, UserEquipment playerShield)
    {
        // Index 0 is the weapon, 1 the shield, as GenerateBaseProfil unpacks them.
        UserEquipment[] uEquipements = new UserEquipment[2];

        // Weapon
        Equipment weapon = null;
        Rarity weaponRarity;
        StatModifier weaponModifier;
        // Slot 7 is {id, rarity, modifier}; an id of 0 or more fixes the weapon, while -1 or below
        // draws a random one.
        if ((int)((object[])parametters[7])[0] > -1)
        {
            weapon = GameManager.instance.weapons.GetFromId((int)((object[])parametters[7])[0]);
            weaponRarity = (Rarity)(int)((object[])parametters[7])[1];
            weaponModifier = (StatModifier)(((object[])parametters[7])[2]);
        }
        else
        {
            weapon = GameManager.instance.weapons.GetRandomWeapon();
            // A random weapon takes the rarity of the player's shield, and a random shield below
            // takes the rarity of the player's weapon.
            weaponRarity = playerShield.rarity;
            weaponModifier = null;
        }

        uEquipements[0] = GameManager.instance.userWeapons.CreateUserEquipment(weapon, weaponRarity, false);
        // Only a provided modifier replaces the stats CreateUserEquipment set; null keeps them.
        if (weaponModifier != null) uEquipements[0].statModifier = weaponModifier;

        // Shield
        Equipment shield = null;
        Rarity shieldRarity;
        StatModifier shieldModifier;
        // Slot 8 follows the same {id, rarity, modifier} rule as slot 7.
        if ((int)((object[])parametters[8])[0] > -1)
        {
            shield = GameManager.instance.shields.GetFromId((int)((object[])parametters[8])[0]);
            shieldRarity = (Rarity)(int)((object[])parametters[8])[1];
            shieldModifier = (StatModifier)(((object[])parametters[8])[2]);
        }
        else
        {
            shield = GameManager.instance.shields.GetRandomWeapon();
            shieldRarity = playerWeapon.rarity;
            shieldModifier = null;
        }

        uEquipements[1] = GameManager.instance.userShields.CreateUserEquipment(shield, shieldRarity, false);
        if (shieldModifier != null) uEquipements[1].statModifier = shieldModifier;

        return uEquipements;
    }

    protected static UserJinRai[] GenerateBaseUserJinrais(ref UserNetwork user, object[] parametters, int playerLevel, UserJinRai[] playerJinrais)
    {
        UserJinRai[] jinrais = new UserJinRai[3];
        // Slots 9–11 each hold one jinrai's {id, level}, and slot 12 holds the three categories;
        // None categories are then filled from the player-counter suggestions before any jinrai is
        // chosen.
        int[] jinraisIds = (int[])parametters[9];
        int[] jinraislevels = (int[])parametters[10];
        int[] jinraisCategories = (int[])parametters[11];
        JinRaiCategory[] jinraiCategory = (JinRaiCategory[])parametters[12];

        //Update no jinraiCategory + Fill gaps if available
        CheckNFillJRCategory(ref jinraiCategory, playerJinrais);

        // Regroups the pairs so element 0 of slots 9–11 gives jinraiIds[i] and element 1 gives
        // jinraiLevels[i]. Example: {12, -1}, {7, 3}, {-1, -1} become ids {12, 7, -1} and levels
        // {-1, 3, -1}.
        int[] jinraiIds = new int[] { jinraisIds[0], jinraislevels[0], jinraisCategories[0] };
        int[] jinraiLevels = new int[] { jinraisIds[1], jinraislevels[1], jinraisCategories[1] };
        // Nombre de jinraïs, level minimum des iJin, level maximum des iJin, invocation dispo
        int maxJinrais; int minJRLevel; int maxJRLevel; bool invocation;
        // Player level decides how many slots open, the range for random levels, and whether one
        // random slot may take an invocation.
        GetSpiritJinraiProfil(playerLevel, out maxJinrais, out minJRLevel, out maxJRLevel, out invocation);

        // Slots open from the first one up, so only a leading run of the three is ever filled.
        bool[] jinraiAvailable = new bool[] { maxJinrais >= 1, maxJinrais >= 2, maxJinrais >= 3 }; // Jinraïs débloquées par l'IA
        List<UserJinRai> availableJinrais = GameManager.instance.JinraisCodex.GetSpiritJinRais(user.spiritId); // Jinraïs de l'esprit du joueur
        // Copy used as the pool for random picks; picked jinrais are removed from it, while
        // explicit ids are still looked up in the full list.
        List<UserJinRai> jinraiToGet = new List<UserJinRai>(availableJinrais);

        // With no ids or a spirit with no jinrais, every slot stays null.
        if (jinraiIds != null && availableJinrais != null && availableJinrais.Count > 0)
        {
            for (int i = 0; i < jinraiIds.Length; i++)
            {
                if (jinraiAvailable[i]) // Jinrais à être générée
                {
                    // Générations des jinraïs pour l'IA
                    if (jinraiIds[i] == -1) // Jinrai aléatoire
                    {
                        // Only a slot with no set category may take an invocation, and invocation
                        // is cleared after the first such slot, so at most one random invocation
                        // is drawn.
                        bool needInvoc = jinraiCategory[i] == default(JinRaiCategory) || jinraiCategory[i] == JinRaiCategory.None;
                        jinrais[i] = GetRandomUserJinrai(jinraiToGet, needInvoc ? invocation : false, jinraiCategory[i]);
                        if (needInvoc) invocation = false;
                    }
                    else
                    {
                        // An explicit id is looked up in the spirit's full list; an id not found
                        // there leaves the slot null.
                        jinrais[i] = availableJinrais.Find(uj => uj.jinRaiId.Equals(jinraiIds[i]));
                    }

                    if (jinrais[i] != null)
                    {
                        // Removing the pick keeps it out of later random draws. For the level, -1
                        // uses Random.Range(minJRLevel, maxJRLevel), whose upper bound is
                        // exclusive: 4 and 6 give 4 or 5, while 6 and 6 give 6; any other level is
                        // clamped to 1–100.
                        jinraiToGet.Remove(jinrais[i]);
                        // Niveau de ce jinraï
                        if (jinraiLevels[i] == -1)
                            jinrais[i].level = UnityEngine.Random.Range(minJRLevel, maxJRLevel);
                        else
                            jinrais[i].level = Mathf.Clamp(jinraiLevels[i], 1, 100);
                    }

                }
                else // Jinrai non disponible
                    jinrais[i] = null;
            }
        }
        else
        {
            Debug.Log("Can't assign jinrais");
        }

        return jinrais;
    }

    /// <summary>
    /// Fills each None slot, left to right, with the next suggested counter category until
    /// suggestions run out. Example: {None, Attack, None} with suggestions {Defense, Magic} becomes
    /// {Defense, Attack, Magic}.
    /// </summary>
    static void CheckNFillJRCategory(ref JinRaiCategory[] categorys, UserJinRai[] playerJinrais)
    {
        JinRaiCategory[] playerProfilJR = GetJinraiCounterPlayerProfil(playerJinrais);
        int counter = 0;
        for (int i = 0; i < categorys.Length; i++)
        {
            if (categorys[i]==JinRaiCategory.None && playerProfilJR.Length > counter)
            {
                categorys[i] = playerProfilJR[counter];
                counter = counter + 1;
            }
        }
    }

    /// <summary>
    /// Suggests categories against the player's loadout, one per non-null player jinrai, so a
    /// player with no jinrais gives an empty array and nothing is filled.
    /// </summary>
    static JinRaiCategory[] GetJinraiCounterPlayerProfil(UserJinRai[] playerJinrais)
    {
        int jinraiFound = 0;
        List<JinRaiCategory> playerCategoryUsed = new List<JinRaiCategory>();
        for (int i = 0; i < playerJinrais.Length; i++)
        {
            if (playerJinrais[i] != null )
            {
                playerCategoryUsed.Add(GameManager.instance.JinraisItems.GetCategory(playerJinrais[i].jinRaiId));
                jinraiFound = jinraiFound + 1;
            }
        }
        JinRaiCategory[] categoryToSet = new JinRaiCategory[jinraiFound];

        // One jinrai: default gives Defense, Defense gives Attack, anything else picks between
        // default and Magic; Random.Range(0, 100) > 50 holds for 51–99, so default comes 49% of
        // the time.
        if (jinraiFound == 1)
        {
            if (playerCategoryUsed[0] == default(JinRaiCategory))
                categoryToSet[0] = JinRaiCategory.Defense;
            else
                if (playerCategoryUsed[0] == JinRaiCategory.Defense)
                categoryToSet[0] = JinRaiCategory.Attack;
            else
                categoryToSet[0] = (UnityEngine.Random.Range(0, 100) > 50 ? default(JinRaiCategory) : JinRaiCategory.Magic);

        }else
        if (jinraiFound == 2)
        {
            // Two jinrais: Attack with Defense or Magic gives {Defense, Attack}; two defaults give
            // {Defense, Magic}; two Magic give {Attack, None}, leaving one slot open; any other
            // pair gives {Attack, Magic}.
            if (playerCategoryUsed.Contains(JinRaiCategory.Attack) && (playerCategoryUsed.Contains(JinRaiCategory.Defense)|| playerCategoryUsed.Contains(JinRaiCategory.Magic)))
            {
                categoryToSet[0] = JinRaiCategory.Defense;
                categoryToSet[1] = JinRaiCategory.Attack;
            }
            else
            {
                if (playerCategoryUsed[0] == default(JinRaiCategory) && playerCategoryUsed[1] == default(JinRaiCategory))
                {
                    categoryToSet[0] = JinRaiCategory.Defense;
                    categoryToSet[1] = JinRaiCategory.Magic;
                }
                else
                {
                    if (playerCategoryUsed[0] == JinRaiCategory.Magic && playerCategoryUsed[1] == JinRaiCategory.Magic)
                    {
                        categoryToSet[0] = JinRaiCategory.Attack;
                        categoryToSet[1] = JinRaiCategory.None;
                    }else
                    {
                        categoryToSet[0] = JinRaiCategory.Attack;
                        categoryToSet[1] = JinRaiCategory.Magic;
                    }
                }
                
            }
        }else
        if (jinraiFound == 3)
        {
            // Three jinrais: the third suggestion is always None, and the first two depend on the
            // first category missing from the player's, checked in the order Magic, Defense,
            // Attack.
            categoryToSet[2] = JinRaiCategory.None;
            if (!(playerCategoryUsed.Contains(JinRaiCategory.Magic)))
            {
                categoryToSet[0] = JinRaiCategory.Defense;
                categoryToSet[1] = JinRaiCategory.Magic;
            }else
            if (!(playerCategoryUsed.Contains(JinRaiCategory.Defense)))
            {
                categoryToSet[0] = JinRaiCategory.Attack;
                categoryToSet[1] = JinRaiCategory.Defense;
            }else
            if (!(playerCategoryUsed.Contains(JinRaiCategory.Attack)))
            {
                categoryToSet[0] = JinRaiCategory.Attack;
                categoryToSet[1] = JinRaiCategory.Magic;
            }
            else
            {
                categoryToSet[0] = JinRaiCategory.Attack;
                categoryToSet[1] = JinRaiCategory.Defense;
            }
        }
        return categoryToSet;
    }

    /// <summary>
    /// Random.Range(int, int) excludes its upper bound, so Range(1, 2) is always 1 and Range(2, 3)
    /// always 2. The caller draws levels with the same exclusive bound, so random levels are 1 up
    /// to player level 10, 1 or 2 up to 20, 3 up to 30, 4 or 5 up to 40, and 6 from 41. Invocation
    /// is never allowed up to 30, has a 50% chance from 31 to 49, and is always allowed from 50.
    /// </summary>
    private static void GetSpiritJinraiProfil(int playerLevel, out int maxJinrais, out int minJRLevel, out int maxJRLevel, out bool invocation)
    {
        if (playerLevel <= 10)
        {
            maxJinrais = UnityEngine.Random.Range(1, 2);
            minJRLevel = 1;
            maxJRLevel = 2;
            invocation = false;
        }
        else if (playerLevel <= 20)
        {
            maxJinrais = UnityEngine.Random.Range(2, 3);
            minJRLevel = 1;
            maxJRLevel = 3;
            invocation = false;
        }
        else if (playerLevel <= 30)
        {
            maxJinrais = 3;
            minJRLevel = 3;
            maxJRLevel = 4;
            invocation = false;
        }
        else if (playerLevel <= 40)
        {
            maxJinrais = 3;
            minJRLevel = 4;
            maxJRLevel = 6;
            invocation = (UnityEngine.Random.Range(0, 100) >= 50);
        }
        else if (playerLevel < 50)
        {
            maxJinrais = 3;
            minJRLevel = 6;
            maxJRLevel = 6;
            invocation = (UnityEngine.Random.Range(0, 100) >= 50);
        }
        else
        {
            maxJinrais = 3;
            minJRLevel = 6;
            maxJRLevel = 6;
            invocation = true;
        }
    }

    /// <summary>
    /// Splits an item-level budget into weapon, shield and per-slot jinrai points. The budget is
    /// the player's ilvl moved up or down by threshold with equal odds, minus the minimum reserved
    /// for each open slot.
    /// </summary>
    private static void GetClassPoints(ref int[] equipmentPoints, ref int[] skillPoints, int threshold, UserNetwork user)
    {
        GameManager gm = GameManager.instance;
        GameSettings gs = gm.gameSettings;

        int maxJinrais = GameManager.instance.JinraisCodex.GetMaxSpiritJinrai();
        bool[] jinraiAvailable = new bool[] { maxJinrais >= 1, maxJinrais >= 2, maxJinrais >= 3 }; // Jinraïs débloquées par l'IA

        int totalPoints = ILvlCalculator.GetPlayerILvl(gm);
        totalPoints += (UnityEngine.Random.Range(0, 2) > 0) ? threshold : (-threshold);
        totalPoints -= ReserveSkillPoints(jinraiAvailable, ref skillPoints);

        if (equipmentPoints == null)
            equipmentPoints = new int[2];

        // Minimums are the Useless-rarity prices; the weapon's upper bound leaves at least the
        // shield minimum for the shield.
        int minWeaponPoint = ILvlCalculator.GetWeaponRarityPoints(gs, Rarity.Useless, false);
        int minShieldPoint = ILvlCalculator.GetShieldRarityPoints(gs, Rarity.Useless, false);

        equipmentPoints[0] = UnityEngine.Random.Range(minWeaponPoint, totalPoints - minShieldPoint);
        totalPoints -= equipmentPoints[0];
        // Random.Range excludes its upper bound, so neither equipment draw takes the whole
        // remainder.
        equipmentPoints[1] = UnityEngine.Random.Range(minShieldPoint, totalPoints);
        totalPoints -= equipmentPoints[1];

        // Leftover points go to open slots: each open slot before index 2 takes a random share of
        // what remains, and index 2 takes the rest. Example: 30 left, slot 0 draws 12, slot 1
        // draws 7 of the 18, slot 2 gets 11.
        if (totalPoints > 0)
        {
            int randomPoints = 0;
            for (int i = 0; i < jinraiAvailable.Length; i++)
            {
                if (!jinraiAvailable[i])
                    continue;

                if (i < jinraiAvailable.Length - 1)
                    randomPoints = UnityEngine.Random.Range(0, totalPoints);
                else
                    randomPoints = totalPoints;

                totalPoints -= randomPoints;
                skillPoints[i] += randomPoints;
            }
        }
    }

    /// <summary>
    /// Replaces points with one entry per open slot, each set to the JinraiSlotPoints setting, and
    /// returns their sum: three open slots at 10 give {10, 10, 10} and 30.
    /// </summary>
    private static int ReserveSkillPoints(bool[] jinraiAvailable, ref int[] points)
    {
        int reservedPoints = 0;
        int minSkillPoint = (int)GameManager.instance.gameSettings.GetSettingFromType("PlayerILvlSettings").GetSettingValue("JinraiSlotPoints");

        int availableSlots = 0;
        for (int i = 0; i < jinraiAvailable.Length; i++)
        {
            if (jinraiAvailable[i])
                availableSlots++;
        }
        points = new int[availableSlots];
        for (int i = 0; i < points.Length; i++)
        {
            reservedPoints += minSkillPoint;
            points[i] = minSkillPoint;
        }
        return reservedPoints;
    }

    /// <summary>
    /// Tries an invocation first when allowed; if that yields null, draws from the non-invocations,
    /// narrowed to the given category unless it is None.
    /// </summary>
    private static UserJinRai GetRandomUserJinrai(List<UserJinRai> jinrais, bool invocation, JinRaiCategory category = JinRaiCategory.None)
    {
        UserJinRai chosenJinrai = null;

        if (invocation)
        {
            List<UserJinRai> invocations = jinrais.FindAll(uj => IsInvocation(uj));
            chosenJinrai = invocations.GetRandomItem();
        }

        if (chosenJinrai == null)
        {
            List<UserJinRai> invocations = jinrais.FindAll(uj => (!IsInvocation(uj)));
            if(category != JinRaiCategory.None)
                chosenJinrai = invocations.FindAll(uj => (IsCategory(uj, category))).GetRandomItem();
            else
                chosenJinrai = invocations.GetRandomItem();
        }

        return chosenJinrai;
    }

    static bool IsInvocation(UserJinRai uj)
    {
        JinRai jinrai = GameManager.instance.JinraisItems.GetFromId(uj.jinRaiId);
        // An invocation is a known jinrai not tied to a spirit (spiritId 0 or below); unknown ids
        // do not count as invocations.
        return (jinrai != null && jinrai.spiritId <= 0);
    }

    static bool IsCategory(UserJinRai uj, JinRaiCategory category)
    {
        return GameManager.instance.JinraisItems.GetCategory(uj.jinRaiId) == category;
    }

    /// <summary>
    /// Point-priced variant: ids 5 and 6 are charged invocCost on top of slotCost, every other
    /// jinrai only slotCost.
    /// </summary>
    private static UserJinRai GetRandomUserJinrai(ref int points, int slotCost, int invocCost, List<UserJinRai> jinrais)
    {
        if (jinrais == null || jinrais.Count == 0)
            return null;

        // When points can't cover slotCost plus invocCost, draws repeat until a jinrai other than
        // ids 5 and 6 comes up; the first draw uses the index taken before the loop.
        bool canInvoc = (points >= (slotCost + invocCost));
        UserJinRai chosenJinrai = null;
        int rndJinrai = UnityEngine.Random.Range(0, jinrais.Count);
        if (!canInvoc)
        {
            while (chosenJinrai == null)
            {
                chosenJinrai = jinrais[rndJinrai];
                rndJinrai = UnityEngine.Random.Range(0, jinrais.Count);
                if (chosenJinrai.jinRaiId == 5 || chosenJinrai.jinRaiId == 6)
                    chosenJinrai = null;
            }
            points -= slotCost;
        }
        else
        {
            chosenJinrai = jinrais[rndJinrai];
            if (chosenJinrai.jinRaiId == 5 || chosenJinrai.jinRaiId == 6)
                points -= (slotCost + invocCost);
            else
                points -= slotCost;
        }
        return chosenJinrai;
    }

    /// <summary>
    /// Buys as many levels above 1 as points allow, capped at 6, and leaves the rest. Example: 25
    /// points at cost 10 gives level 3 and leaves 5; 100 points gives 11, clamped to 6, leaving 50.
    /// </summary>
    private static int GetRandomJinraiLevel(ref int points, int levelCost)
    {
        int jinraiLevel = 1 + (points / levelCost);
        jinraiLevel = Mathf.Clamp(jinraiLevel, 1, 6);
        points -= (jinraiLevel - 1) * levelCost;
        if (points < 0)
            points = 0;
        return jinraiLevel;
    }

    private static Rarity GetHighestType(ref int points, EquipmentType type)
    {
        // Picks weapon or shield prices; any type other than Weapon uses shield prices.
        GetRarityPoints getRarity = (type == EquipmentType.Weapon) ? ILvlCalculator.GetWeaponRarityPoints : new GetRarityPoints(ILvlCalculator.GetShieldRarityPoints);

        GameSettings gs = GameManager.instance.gameSettings;

        int uselessPoints = getRarity(gs, Rarity.Useless, false);
        int commonPoints = getRarity(gs, Rarity.Common, false);
        int rarePoints = getRarity(gs, Rarity.Rare, false);
        int fantasticPoints = getRarity(gs, Rarity.Fantastic, false);
        int legendaryPoints = getRarity(gs, Rarity.Legendary, false);

        // Returns the highest rarity the points can pay for and deducts its price; below the
        // Common price, points are set to 0 and Useless is returned.
        if (points >= legendaryPoints)
        {
            points -= legendaryPoints;
            return Rarity.Legendary;
        }
        else if (points >= fantasticPoints)
        {
            points -= fantasticPoints;
            return Rarity.Fantastic;
        }
        else if (points >= rarePoints)
        {
            points -= rarePoints;
            return Rarity.Rare;
        }
        else if (points >= commonPoints)
        {
            points -= commonPoints;
            return Rarity.Common;
        }

        points = 0;
        return Rarity.Useless;
    }
}
