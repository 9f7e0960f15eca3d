/*
 * Restores two locally saved sets, then asks RestIO for a token. TokenCallback then loads the
 * player profile, and ProfilCallback starts the SignalR hub and rebuilds the tutorial state. It
 * then records ten set names plus "dailyStep" in _waitedSets and starts every request, passing
 * that name as userState. UpdateSOCallback strikes each name off as its answer arrives, and on the
 * last one it builds the smith's timers and switches to the main menu. A token or profile error
 * shows a pop-up and stops the chain there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// First scene's driver: logs in, starts the hub, has each server-backed data set fetch itself
/// and leaves the splash screen once every set has called back.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    public enum Platform
    {
        Android, IOS
    }

    public static GameLauncher instance;

    /// <summary>
    /// Names still awaited. Every name is added before any request starts, so a fast answer cannot
    /// empty the set while others are still to come.
    /// </summary>
    private HashSet<string> _waitedSets = new HashSet<string>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The sets kept only in the local save: the bot's learnt sequences of the player, the shop inventory.
        GameManager.instance.fightSymbolSequences.Restore(true, (status, message, state) => Debug.Log(message));
        GameManager.instance.shopItemsInventory.Restore(false, (status, message, state) => Debug.Log(message));
        Debug.Log("Log in as " + PlayerPrefs.GetString("email"));
        StartCoroutine(RestIO.instance.GetToken(TokenCallback));
    }

    void TokenCallback(object token, Exception error, object userState)
    {
        if (error != null)
        {
            ShowError(error);
            return;
        }
        Debug.Log("Token received");
        GameManager.instance.playerProfil.UpdateSO(null, ProfilCallback);
    }

    void ProfilCallback(object obj, Exception error, object userState)
    {
        if (error != null)
        {
            ShowError(error);
            return;
        }
        RestIO.instance.userId = GameManager.instance.playerProfil.user.userId;
        Debug.Log("Logged in as user " + RestIO.instance.userId);
        HubClient.instance.StartSignalR();

        GameManager gm = GameManager.instance;
        // The tutorials the player has done (the profile keeps their ids).
        gm.tutorialTriggers.Reset(false);
        foreach (int done in gm.playerProfil.user.doneTutorials)
            if (gm.tutorialTriggers.GetFromId(done) != null)
                gm.tutorialTriggers.SetFinished(done, false);
        BaseSO[] sets = { gm.userWeapons, gm.userShields, gm.smith, gm.userSpiritSkins, gm.friends, gm.inGameMessages, gm.dailyRewards, gm.bossEvents, gm.userSpirits, gm.JinraisCodex };
        foreach (BaseSO set in sets)
        {
            // Keyed by asset name: two sets sharing a name would make one entry, and the first
            // answer removes it, so the second answer is ignored.
            _waitedSets.Add(set.name);
        }
        // The daily step is waited for like a set, under its own name.
        _waitedSets.Add("dailyStep");
        gm.dailyRewards.GetDailyStep(null, UpdateSOCallback, "dailyStep", false);
        foreach (BaseSO set in sets)
        {
            set.UpdateSO(null, UpdateSOCallback, set.name, false);
        }
    }

    public void UpdateSOCallback(object obj, Exception error, object userState)
    {
        string setName = userState as string;
        // Ignores names that were never waited for or were already answered. For example,
        // FacebookInit passes "Facebook", which is never in the set, so that call does nothing.
        if (setName == null || !_waitedSets.Remove(setName))
        {
            return;
        }
        // A failed set still counts as answered, so the splash screen is left even when some data
        // did not load.
        if (error != null)
        {
            Debug.LogError(setName + " not loaded : " + error.Message);
        }
        else
        {
            Debug.Log(setName + " loaded");
        }
        if (_waitedSets.Count == 0)
        {
            GameManager.instance.smith.CreateTimers();
            IABossEventUpdater.CheckPlayerPrefs();
            LogSets();
            SmoothSceneLoader.SwitchToScene("Main Menu", null);
        }
    }

    /// One line per GameManager set: its asset (data/ file or server set) and its item count.
    void LogSets()
    {
        foreach (FieldInfo field in typeof(GameManager).GetFields())
        {
            BaseSO set = field.GetValue(GameManager.instance) as BaseSO;
            if (set == null)
                continue;
            FieldInfo list = set.GetType().GetField("list");
            // Counts the items of a public "list" field when it is a collection; a set without one
            // is reported as 1 item.
            int count = list != null && list.GetValue(set) is ICollection items ? items.Count : 1;
            Debug.Log("Set " + field.Name + " (" + set.name + ") : " + count + " items");
        }
    }

    void ShowError(Exception error)
    {
        Debug.LogError("Login failed : " + error.Message);
        // Shown only for token or profile errors. The error message is appended raw after the
        // translated text.
        PopUpManager.Instance.Show(PopUpManager.PopUpType.YesNo, TranslationManager.GetTranslationStatic("AuthErrorMessage", "Errors")
            + ". Error code : " + error.Message, TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"));
    }
}
