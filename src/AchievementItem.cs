/*
 * Holds one achievement's display state and reward, and builds a watcher whose completion reports
 * the achievement to Google Play Games. When the watcher calls OnConditionsComplete, the
 * achievement is advanced by one step. If a reward is set and the update succeeds, the player is
 * sent an in-game gift message, and a successful send refreshes the message list.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;

[System.Serializable]
public class AchievementItem : BaseC
{
    public string unicID;

    private string _name;
    private string _description;
    private float _progression;
    private bool _ended;

    public string watcherType;
    public string[] watcherAttributes;
    public BKWatcher.Watcher.WatchLocation watchingLocation;

    public EmailsS.Attachment reward = new EmailsS.Attachment();

    public string AchievementName
    {
        get { return _name; }
    }

    public string Description
    {
        get { return _description; }
    }

    public float Progression
    {
        get { return _progression; }
    }

    public bool Ended
    {
        // Either source ends the achievement: progression 1.0 with _ended false still reports
        // true, and so does progression 0.3 with _ended true.
        get { return _progression >= 1 || _ended; }
    }

    public void FullUpdate(string name, string description, float progression,bool ended)
    {
        _name = name;
        _description = description;
        _progression = progression;
        _ended = ended;
    }

    /// <summary>
    /// Name and description keep whatever the last FullUpdate set.
    /// </summary>
    public void SimpleUpdate(float progression,bool ended)
    {
        _progression = progression;
        _ended = ended;
    }

    public BKWatcher.Watcher GetWatcher()
    {
        return BKWatcher.Watcher.GetWatcher(OnConditionsComplete, watcherType, watcherAttributes);
    }

    void OnConditionsComplete()
    {
        System.Action<bool> tryGetRewards = null;
        // With no reward type the callback stays null, so TryGetReward never runs and no gift
        // message is sent.
        if (reward.type != EmailsS.AttachmentType.None)
            tryGetRewards = TryGetReward;

        UpdateAchievement(GoogleAchievements.GetAchievement(unicID),1,tryGetRewards);
    }

    protected void UpdateAchievement(Achievement achievement, int steps = 1, System.Action<bool> callBack = null)
    {
        GoogleAchievements.UpdateAchievement(achievement, steps, callBack);
    }

    void TryGetReward(bool success)
    {
        if (success)
        {
            // Sender and destination are both the current user, so the reward arrives as a gift
            // from the player to themselves.
            GameManager.instance.inGameMessages.Send(new EmailsS() { destinationId = GameManager.instance.playerProfil.user.userId, senderId = GameManager.instance.playerProfil.user.userId, message = "##Achievements:AchievementMessage##", attachment = reward, type = (int)EmailsS.MessageType.Gift }, OnMessageSent);
        }
    }

    void OnMessageSent(object obj, System.Exception error, object userState)
    {
        if (error == null)
            GameManager.instance.inGameMessages.UpdateSO(null, null, null, false);
    }

    

   
}
