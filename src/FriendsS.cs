// Missing game type, written from its callers: a friend (or searched / ranked player) as the server's Friends and profil controllers send it.
using System;

[Serializable()]
public class FriendsS
{
    public Int32 id;

    public String gameId;

    public String name;

    public String tokenid;

    public Boolean isConnected;

    public Int32 avatarId;

    public String fbId;

    public Int32 friendAcceptedId;

    public Int32 userAcceptedId;

    public DateTime? lastSentGift;

    public DateTime? lastSentRequest;

    public DateTime now;

    public Int32 playerLevel;

    public Int32 rank;

    public String signalId;

    public Int32 totalBattles;

    public Int32 totalWins;

    // Set on the client when the friend is also a Facebook friend.
    [NonSerialized]
    public FacebookUser fbUser;
}
