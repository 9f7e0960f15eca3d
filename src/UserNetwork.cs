// Missing game type, written from its callers: the player's record as the server keeps it (also built for bots and opponents).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class UserNetwork
{
    // Rank points at stake in one fight between equal players.
    private const float RankFactor = 32f;

    public int userId;
    public string userName = string.Empty;
    public string gameId = string.Empty;
    public string fbId = string.Empty;
    public string title = string.Empty;
    public bool creator;
    public int avatarId;
    public PlayerState playerState;

    public PlayerLevelMgr level = new PlayerLevelMgr();
    public StatS stats = new StatS();

    public int spiritId = -1;
    public int passiveId = -1;

    public int energy;
    public int gems;
    public int battlePoint;
    public int jinraiParchment;
    public int spiritRune;
    public int forgeScrap;
    // Runes owned for each spirit skin (SpiritRune.id = skin id); a fetched profile replaces the list.
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<SpiritRune> runes = new List<SpiritRune>();

    public int inventoryWeapons;
    public int inventoryShields;
    public bool regenWeapon;
    public bool regenShield;

    public int[] doneTutorials = new int[0];
    // Matchmaking attempts for the current fight.
    public int partyTry;

    /// Rank points won (won) or lost (!won) against an opponent of that rank: an Elo step, never less than 1.
    public int RankCalculator(int opponentRank, bool won)
    {
        int rank = stats != null ? stats.Rank : 0;
        float expected = 1f / (1f + Mathf.Pow(10f, (opponentRank - rank) / 400f));
        return Mathf.Max(1, Mathf.RoundToInt(RankFactor * (won ? 1f - expected : expected)));
    }

    /// The player as a line of the friends and rank lists.
    public FriendsS ConvertToFriends()
    {
        return new FriendsS
        {
            id = userId,
            gameId = gameId,
            name = userName,
            avatarId = avatarId,
            fbId = fbId,
            isConnected = true,
            playerLevel = level != null ? level.Level : 1,
            rank = stats != null ? stats.Rank : 0,
            totalWins = stats != null ? (int)stats.Victory : 0,
            totalBattles = stats != null ? (int)(stats.Victory + stats.Defeat) : 0
        };
    }
}
