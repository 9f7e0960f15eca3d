// Missing game type, written from its callers: the names of the "FightSystemGameSetting" entries of GameManager.gameSettings.
public static class FightSystemGameSetting
{
    public enum SettingsRef
    {
        actionTime,
        reactNokFactor,
        reactOkMinFactor,
        reactOkMaxFactor,
        dokiAtkOk,
        dokiDefOk,
        dokiDrawOk,
        dokiFail,
        dokiPercentStartPoint,
        finalHurtPercent,
        maxRounds,
        roundSlots,
        timeoutOnlinePlayer
    }
}
