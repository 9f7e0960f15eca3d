/*
 * Holds one fighter's combat loadout: the player's network profile, the spirit, three jinrai
 * slots, and an optional weapon and shield. It can be built empty, from jinrai ids looked up in
 * GameManager.instance.JinraisCodex, from jinrai objects that are already resolved, or from a
 * FighterStruct whose numeric fields arrive as strings and are parsed.
 */
using UnityEngine;


/// <summary>
/// Serializable lets Unity save this plain class and show it in the inspector as a field of a
/// component.
/// </summary>
[System.Serializable]
public class FighterInfo
{
    public UserNetwork user;
    public UserSpirit userSpirit;
    public UserJinRai jinrai1;
    public UserJinRai jinrai2;
    public UserJinRai jinrai3;

    public UserEquipment weapon, shield;

    public FighterInfo()
    {
        this.user = null;
        this.userSpirit = null;

        this.jinrai1 = null;
        this.jinrai2 = null;
        this.jinrai3 = null;

        this.weapon = null;
        this.shield = null;
    }

    /// <summary>
    /// Each slot id is resolved through GameManager.instance.JinraisCodex, so GameManager.instance
    /// must already be assigned before this constructor runs.
    /// </summary>
    public FighterInfo(UserNetwork user, UserSpirit spirit, int jinraiSlot1, int jinraiSlot2, int jinraiSlot3, UserEquipment weapon = null, UserEquipment shield = null)
    {
        this.user = user;
        userSpirit = spirit;

        this.jinrai1 = GameManager.instance.JinraisCodex.GetFromId(jinraiSlot1);
        this.jinrai2 = GameManager.instance.JinraisCodex.GetFromId(jinraiSlot2);
        this.jinrai3 = GameManager.instance.JinraisCodex.GetFromId(jinraiSlot3);

        this.weapon = weapon;
        this.shield = shield;
    }

    public FighterInfo(UserNetwork user, UserSpirit spirit, UserJinRai jinraiSlot1, UserJinRai jinraiSlot2, UserJinRai jinraiSlot3, UserEquipment weapon, UserEquipment shield)
    {
        this.user = user;
        userSpirit = spirit;

        this.jinrai1 = jinraiSlot1;
        this.jinrai2 = jinraiSlot2;
        this.jinrai3 = jinraiSlot3;

        this.weapon = weapon;
        this.shield = shield;
    }

    //Convert Photon Player stuct in fighterInfo
    public FighterInfo(FighterStruct profil)
    {
        this.user = new UserNetwork();
        // The int.Parse and long.Parse calls throw FormatException on non-numeric text and
        // OverflowException on out-of-range text, so a single bad field aborts the whole
        // conversion.
        this.user.userId = int.Parse(profil.userId);
        this.user.userName = profil.userName;
        this.user.level = new PlayerLevelMgr();
        this.user.level.Level = profil.level;
        this.user.title = profil.title;
        this.user.passiveId = profil.passiveId;
        this.user.spiritId = profil.spiritId;
        this.user.stats = new StatS();
        this.user.stats.Rank = int.Parse(profil.rank);
        this.user.stats.Victory = long.Parse(profil.victory);
        this.user.stats.Defeat = long.Parse(profil.defeat);
        this.user.stats.Rock = long.Parse(profil.rock);
        this.user.stats.Paper = long.Parse(profil.paper);
        this.user.stats.Scissor = long.Parse(profil.scissor);
        this.user.creator = profil.creator;
        this.user.avatarId = profil.avatarId;

        this.weapon = profil.weapon;
        this.shield = profil.shield;

        this.userSpirit = new UserSpirit();
        this.userSpirit.name = profil.spiritName;
        // A missing weapon or shield is passed to Init as id -1, so weapon and shield must be
        // assigned before this line.
        userSpirit.Init(profil.levelSpirit, profil.jinRaiAffinity, profil.spiritId, this.weapon != null ? this.weapon.id : -1, this.shield != null ? this.shield.id : -1, profil.skinId);

        this.jinrai1 = profil.jinrai1;
        this.jinrai2 = profil.jinrai2;
        this.jinrai3 = profil.jinrai3;
    }
}
