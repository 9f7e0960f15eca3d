/*
 * Keeps the game's local achievement list in step with Google Play Games and switches achievement
 * watchers on and off as scenes load. Nothing happens until the Play Games manager raises its
 * authenticated event. The handler then copies each achievement's remote name, description,
 * progress and unlocked flag into the matching local entry, and subscribes to scene loads. After
 * each scene load the scene name is mapped to a watch location, and ChangeWatcherState swaps the
 * active watcher set. UpdateAchievement reports progress to Google and mirrors the expected new
 * progress locally straight away.
 */
using UnityEngine;
using System.Collections.Generic;
using BKWatcher;
using GooglePlayGames;

public class GoogleAchievements : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static GoogleAchievements instance;

    /// <summary>
    /// Watch location whose watchers are running now; compared in ChangeWatcherState so that
    /// reloading a scene of the same location leaves its watchers alone.
    /// </summary>
    private Watcher.WatchLocation _currentState;
    /// <summary>
    /// Watchers started for _currentState; they are ended and the list is cleared before the next
    /// location's watchers are started.
    /// </summary>
    private readonly List<Watcher> enabledWatchers = new List<Watcher>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // GplayManager.instance must already be set here, so its Awake has to run before this
        // Start.
        GplayManager.instance.authenticatedEvent += OnGoogleAuthenticated;
    }

    private void OnGoogleAuthenticated()
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            if(SmoothSceneLoader.instance != null)
            {
                // Scene-load tracking is wired only after a successful authentication, so watchers
                // are never switched for an unauthenticated player.
                SmoothSceneLoader.instance.sceneLoaded += OnLevelWasLoaded;
            }

            //If game is play before login, synchronize achievement with local achievement
            for (int i = 0; i < GameManager.instance.achievements.list.Count; i++)
            {
                GooglePlayGames.BasicApi.Achievement googleAchievement = GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(GameManager.instance.achievements.list[i].unicID);
                if(googleAchievement != null)
                {
                    // For incremental achievements, progress is CurrentSteps/TotalSteps (2 of 4
                    // gives 0.5); otherwise it is 1 if unlocked and 0 if not.
                    GameManager.instance.achievements.list[i].FullUpdate(googleAchievement.Name, googleAchievement.Description, googleAchievement.TotalSteps > 0 ? ((float)googleAchievement.CurrentSteps) / ((float)googleAchievement.TotalSteps) : (googleAchievement.IsUnlocked ? 1f : 0f), googleAchievement.IsUnlocked);
                }
            }
        }
        else
        {
            Debug.LogWarning("GoogleAchievements:Start:Play games not authenticate.");
        }
    }

    public static void ShowAchievements()
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            UnityEngine.Social.ShowAchievementsUI();
        }
        else
        {
            Debug.LogWarning("GoogleAchievements:ShowAchievements:Play games not authenticate.");
        }
    }

    public static GooglePlayGames.BasicApi.Achievement GetAchievement(string unicId)
    {
        return GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(unicId);
    }

    /// <summary>
    /// Does nothing but log when not authenticated, and the callback is then never called; an
    /// unlocked or null achievement gets callBack(false).
    /// </summary>
    public static void UpdateAchievement(GooglePlayGames.BasicApi.Achievement achievement, int steps = 1, System.Action<bool> callBack = null)
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            if(callBack == null)
            {
                callBack = UpdateAchievementDefaultCallback;
            }

            if (achievement != null && !achievement.IsUnlocked)
            {
                if (achievement.IsIncremental)
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievement.Id, steps, (state) =>
                        {
                            // Reports success from the caller's snapshot plus steps reaching
                            // TotalSteps, not from the state Google returns; with 4 of 5 steps and
                            // steps 1 this gives true.
                            callBack(achievement.CurrentSteps + steps >= achievement.TotalSteps);
                        });
                }
                else
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievement.Id, 100.0f, callBack);
                }

                if (GameManager.instance != null)
                {
                    var item = GameManager.instance.achievements.list.Find(ac => ac.unicID == achievement.Id);
                    if (item != null)
                    {
                        // Local progress is computed from the snapshot passed in: 3 current, 1
                        // step and 5 total gives 0.8; the item is marked complete only when the
                        // clamped value is exactly 1.
                        float progress = Mathf.Clamp01(((float)achievement.CurrentSteps + steps) / (float)achievement.TotalSteps);
                        item.SimpleUpdate(progress, progress == 1f);
                    }
                }


            }
            else
            {
                callBack(false);
            }
        }
        else
        {
            Debug.LogWarning("GoogleAchievements:UpdateAchievement:Play games not authenticate.");
        }
    }

    private static void UpdateAchievementDefaultCallback(bool success)
    {
        Debug.Log("UpdateAchievement " + (success ? "sucess !" : "failed..."));
    }

    private void ChangeWatcherState(Watcher.WatchLocation nextState)
    {
        // Same location: watchers stay as they are, and nothing is logged.
        if (_currentState != nextState)
        {
            for (int i = 0; i < enabledWatchers.Count; i++)
            {
                enabledWatchers[i].EndWatching();
            }
            enabledWatchers.Clear();

            // Achievements already ended get no watcher, so completed ones stop costing work.
            var achievements = GameManager.instance.achievements.list.FindAll(achievement => achievement.watchingLocation == nextState && !achievement.Ended);
            Watcher watcher = null;
            for (int i = 0; i < achievements.Count; i++)
            {
                watcher = achievements[i].GetWatcher();
                if (watcher != null)
                {
                    enabledWatchers.Add(watcher);
                }
                else
                {
                    Debug.LogError("Watcher not found : " + achievements[i].Name);
                }
            }

            // The state is stored before any new watcher starts, so StartWatching runs with
            // _currentState already set to the new location.
            _currentState = nextState;

            for (int i = 0; i < enabledWatchers.Count; i++)
            {
                enabledWatchers[i].StartWatching();
            }

            Debug.Log("New state enabled : " + nextState);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            string eleStateName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            // Scene names are matched to enum names without spaces, e.g. "Main Menu" must match a
            // member named MainMenu.
            eleStateName = eleStateName.Replace(" ", string.Empty);

            Watcher.WatchLocation stateToWatch = Watcher.WatchLocation.None; ;
            try
            {
                stateToWatch = (Watcher.WatchLocation)System.Enum.Parse(typeof(Watcher.WatchLocation), eleStateName);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Current scene (" + eleStateName + ") is not a watchState.\n" + ex.Message);
                // Unmatched scenes fall back to None, so the previous location's watchers are
                // ended.
                stateToWatch = Watcher.WatchLocation.None;
            }
            ChangeWatcherState(stateToWatch);
        }
        else
        {
            Debug.LogWarning("GoogleAchievements:OnLevelWasLoaded:Play games not authenticate.");
        }
    }
}
