/*
 * Keeps a bot boss event's progress in PlayerPrefs: an "IAEventFight" fight counter, an
 * "IAEventEnable" flag, and one 0/1 entry per Boss or DarkSpirit rule, keyed by the rule's name.
 * After a fight, Start decrements the counter. A fight against a listed Boss or DarkSpirit rule
 * refills the counter, and a player-one win also records that rule as beaten. CheckPlayerPrefs
 * only fills in missing keys, while Reset overwrites every key to its starting value.
 */
using UnityEngine;

using System.Linq;

public class IABossEventUpdater : MonoBehaviour
{
    /// <summary>
    /// Bounds for refilling the "IAEventFight" counter at random. Awake reads them once so that
    /// Start can use them.
    /// </summary>
    int minFight;
    int maxFight;

    private void Awake()
    {
        minFight = (int)GameManager.instance.gameSettings.GetSettingFromType("MatchmakingGameSettings").GetSettingValue(MatchmakingGameSettings.SettingsRef.BotMeetRndMinFight.ToString());
        maxFight = (int)GameManager.instance.gameSettings.GetSettingFromType("MatchmakingGameSettings").GetSettingValue(MatchmakingGameSettings.SettingsRef.BotMeetRndMaxFight.ToString());
    }

    // Use this for initialization
    void Start ()
    {
        // Diminue le nombre de combat restant avec le Boss. (Bizarre)
        if(PlayerPrefs.HasKey("IAEventFight"))
        {
            int count = PlayerPrefs.GetInt("IAEventFight");

            // This runs after every fight, boss or not, and before the boss check below, so a boss
            // fight's refill overwrites the decrement. For example, a stored 3 becomes 2.
            PlayerPrefs.SetInt("IAEventFight", count - 1);

            Debug.Log("<color=lime>Fight number updated : " + (count - 1) + ".</color>");
        }

        // Verification du Rule utilisé par le BaseBot
        IADisplayRule rule = IALogic.BaseBot.baseInstance.Rule;

        // Si le rule fait partit de la liste des Boss
        if (rule != null && GameManager.instance.iaBossDisplayRules.list.Contains(rule))
        {
            // Si le type est DarkSpirit ou Boss
            if (rule.iaType == IADisplayRule.IAType.DarkSpirit || rule.iaType == IADisplayRule.IAType.Boss)
            {
                // Reset le nombre de match restant avec un nouveau nombre random.
                PlayerPrefs.SetInt("IAEventFight", Random.Range(minFight, maxFight + 1));

                // When player one did not win, the counter has still been refilled above, but no
                // defeat is recorded.
                if (!FighterManager.instance.IsP1Winner)
                    return;

                if (rule.iaType == IADisplayRule.IAType.DarkSpirit || rule.iaType == IADisplayRule.IAType.Boss)
                {
                    // A value of 1 under the rule's name marks it as beaten. The checks below and
                    // CheckPlayerPrefs treat 0 or a missing key as not beaten.
                    PlayerPrefs.SetInt(rule.name, 1);
                }

                Debug.Log("<color=lime>IAEvent updated. " + rule.name + " defeated.</color>");

                if (rule.iaType == IADisplayRule.IAType.Boss)
                {
                    // Reset tous les DarkSpirit qu'on a battu.
                    IADisplayRule[] rules = GameManager.instance.iaBossDisplayRules.list.FindAll((IADisplayRule iaBoss) => iaBoss.iaType == IADisplayRule.IAType.DarkSpirit).ToArray();

                    // Beating a Boss sets every DarkSpirit entry back to 0, so each of them counts
                    // as unbeaten again.
                    for(int i = 0 ; i < rules.Length ; i++)
                    {
                        PlayerPrefs.SetInt(rules[i].name, 0);
                    }

                    // Si tous les Boss sont battu on desactive le mode IAEvent.
                    rules = GameManager.instance.iaBossDisplayRules.list.FindAll((IADisplayRule iaBoss) => iaBoss.iaType == IADisplayRule.IAType.Boss).ToArray();

                    bool tmp = true;

                    for (int i = 0; i < rules.Length; i++)
                    {
                        // A single boss whose key is missing or not 1 is enough to keep the event
                        // enabled.
                        if (!PlayerPrefs.HasKey(rules[i].name) || PlayerPrefs.GetInt(rules[i].name) != 1)
                        {
                            tmp = false;
                        }
                    }

                    // The Length check stops an empty boss list, where tmp stays true, from
                    // disabling the event.
                    if(tmp && rules.Length > 0)
                    {
                        PlayerPrefs.SetInt("IAEventEnable", 0);

                        Debug.Log("<color=lime>All boss defeated. Disable IAEvent.</color>");
                    }
                }
            }
        }
    }

    public static void Reset()
    {
        // Unlike CheckPlayerPrefs, this overwrites every key, so all recorded defeats are cleared.
        PlayerPrefs.SetInt("IAEventEnable", 1);

        // Reset Boss
        IADisplayRule[] rules = GameManager.instance.iaBossDisplayRules.list.FindAll((IADisplayRule iaBoss) => iaBoss.iaType == IADisplayRule.IAType.Boss).ToArray();

        for (int i = 0; i < rules.Length; i++)
        {
            PlayerPrefs.SetInt(rules[i].name, 0);
        }

        // Reset DarkSpirit
        rules = GameManager.instance.iaBossDisplayRules.list.FindAll((IADisplayRule iaBoss) => iaBoss.iaType == IADisplayRule.IAType.DarkSpirit).ToArray();

        for (int i = 0; i < rules.Length; i++)
        {
            PlayerPrefs.SetInt(rules[i].name, 0);
        }

        int minFight = (int)GameManager.instance.gameSettings.GetSettingFromType("MatchmakingGameSettings").GetSettingValue(MatchmakingGameSettings.SettingsRef.BotMeetRndMinFight.ToString());
        int maxFight = (int)GameManager.instance.gameSettings.GetSettingFromType("MatchmakingGameSettings").GetSettingValue(MatchmakingGameSettings.SettingsRef.BotMeetRndMaxFight.ToString());

        // Random.Range with int arguments excludes the upper bound, hence the +1. With bounds 3
        // and 5, the counter gets 3, 4 or 5.
        PlayerPrefs.SetInt("IAEventFight", Random.Range(minFight, maxFight + 1));
    }

    public static void CheckPlayerPrefs()
    {
        // Initialisation du mode souhaité.
        if (!PlayerPrefs.HasKey("IAEventEnable"))
        {
            PlayerPrefs.SetInt("IAEventEnable", 1);
        }

        // Initialisation du nombre de match
        if (!PlayerPrefs.HasKey("IAEventFight"))
        {
            int minFight = (int)GameManager.instance.gameSettings.GetSettingFromType("MatchmakingGameSettings").GetSettingValue(MatchmakingGameSettings.SettingsRef.BotMeetRndMinFight.ToString());
            int maxFight = (int)GameManager.instance.gameSettings.GetSettingFromType("MatchmakingGameSettings").GetSettingValue(MatchmakingGameSettings.SettingsRef.BotMeetRndMaxFight.ToString());

            PlayerPrefs.SetInt("IAEventFight", Random.Range(minFight, maxFight + 1));
        }

        // Initialisation des Boss
        IADisplayRule[] rules = GameManager.instance.iaBossDisplayRules.list.FindAll((IADisplayRule iaBoss) => iaBoss.iaType == IADisplayRule.IAType.Boss).ToArray();

        for (int i = 0; i < rules.Length; i++)
        {
            // Only absent keys are written, so defeats already stored survive repeated calls.
            if(!PlayerPrefs.HasKey(rules[i].name))
            {
                PlayerPrefs.SetInt(rules[i].name, 0);
            }
        }

        // Initialisation des DarkSpirit
        rules = GameManager.instance.iaBossDisplayRules.list.FindAll((IADisplayRule iaBoss) => iaBoss.iaType == IADisplayRule.IAType.DarkSpirit).ToArray();

        for (int i = 0; i < rules.Length; i++)
        {
            if (!PlayerPrefs.HasKey(rules[i].name))
            {
                PlayerPrefs.SetInt(rules[i].name, 0);
            }
        }
    }
}
