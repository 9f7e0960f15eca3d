// Missing game type, written from its callers: the serializable fighter profile sent to the opponent (ReceiveOpponentProfil),
// read back by FighterInfo(FighterStruct).
using System;

[Serializable]
public class FighterStruct
{
    public string userId;
    public string userName;
    public int level;
    public string title;
    public int passiveId;
    public int spiritId;
    public string rank;
    public string victory;
    public string defeat;
    public string rock;
    public string paper;
    public string scissor;
    public bool creator;
    public int avatarId;
    public string gcmID;

    public string spiritName;
    public int levelSpirit;
    public int jinRaiAffinity;
    public int skinId;

    public UserEquipment weapon;
    public UserEquipment shield;
    public UserJinRai jinrai1;
    public UserJinRai jinrai2;
    public UserJinRai jinrai3;

    public FighterStruct()
    {
    }

    /// <summary>
    /// Flattens a FighterInfo for sending. The player's stat counters become strings here.
    /// </summary>
    public FighterStruct(FighterInfo info)
    {
        UserNetwork user = info.user;
        userId = user.userId.ToString();
        userName = user.userName;
        // A profile with no level object is sent as level 1.
        level = user.level != null ? user.level.Level : 1;
        title = user.title;
        passiveId = user.passiveId;
        avatarId = user.avatarId;
        creator = user.creator;

        // Null stats fall back to a new StatS, so the six counters below are read without a null
        // check.
        StatS stats = user.stats ?? new StatS();
        rank = stats.Rank.ToString();
        victory = stats.Victory.ToString();
        defeat = stats.Defeat.ToString();
        rock = stats.Rock.ToString();
        paper = stats.Paper.ToString();
        scissor = stats.Scissor.ToString();

        UserSpirit spirit = info.userSpirit;
        spiritId = spirit.spiritId;
        spiritName = spirit.name;
        // levelSpirit gets the player's level, the same value as level, not a level read from the
        // spirit.
        levelSpirit = level;
        jinRaiAffinity = spirit.jinRaiAffinity;
        skinId = spirit.selectedSkin;

        weapon = info.weapon;
        shield = info.shield;
        jinrai1 = info.jinrai1;
        jinrai2 = info.jinrai2;
        jinrai3 = info.jinrai3;

        // Empty when no GCMRegister exists in the scene.
        gcmID = GCMRegister.instance != null ? GCMRegister.instance.GetGCMID() : string.Empty;
    }
}
