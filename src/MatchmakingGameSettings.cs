// Missing game type, written from its callers: the names of the "MatchmakingGameSettings" entries of GameManager.gameSettings.
public static class MatchmakingGameSettings
{
    public enum SettingsRef
    {
        PlayerLevelRange,
        BotMeetRndMinFight,
        BotMeetRndMaxFight
    }
}
