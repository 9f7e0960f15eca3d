// Missing game type, written from its callers: shows each fighter's passive bonus (UserNetwork.passiveId) at the
// start of a fight; the first symbol choice waits while a bonus is being shown.
using UnityEngine;

public static class FightPassiveBonusManager
{
    // Time a bonus is shown.
    public const float LaunchTime = 1.5f;

    private static int[] _bonusIds = new int[0];
    private static float _launchEnd;

    public static bool LaunchingBonus
    {
        get { return Time.time < _launchEnd; }
    }

    public static void InitAndLaunch(int fighterCount)
    {
        _bonusIds = new int[fighterCount];
        bool any = false;
        for (int i = 0; i < fighterCount; i++)
        {
            UserNetwork user = i == 0 ? GameManager.instance.playerProfil.user
                : (Player2Mgr.instance != null && Player2Mgr.instance.player2 != null ? Player2Mgr.instance.player2.user : null);
            _bonusIds[i] = user != null ? user.passiveId : -1;
            PassiveBonus bonus = _bonusIds[i] >= 0 ? GameManager.instance.passiveBonuses.GetFromId(_bonusIds[i]) : null;
            if (bonus != null)
            {
                any = true;
                Debug.Log("Passive bonus of " + (Player)i + " : " + bonus.GetTranslatedName());
            }
        }
        _launchEnd = any ? Time.time + LaunchTime : 0f;
    }

    /// The fighter is KO: his bonus stops showing.
    public static void StopBonusFX(Player player)
    {
        if ((int)player < _bonusIds.Length)
            _bonusIds[(int)player] = -1;
    }
}
