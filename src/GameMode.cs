// Missing game type, written from its callers: the kind of fight being played.
public static class GameMode
{
    // Arena is the name the matchmaking uses for the Normal mode: the code tests Normal where it sets Arena
    // (FightSystem.FighterKilled) and handles Arena where Normal is the default (Fighter).
    public enum Mode
    {
        Normal = 0,
        Arena = Normal,
        BossEvent = 1
    }

    public static Mode FightMode { get; set; }

    /// The ArenasPlanes entry to show: one per kind of fight.
    public static int GetArenaID()
    {
        return (int)FightMode;
    }
}
