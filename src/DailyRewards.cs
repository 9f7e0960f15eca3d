/*
 * Holds the daily reward table fetched from the server and the player's current step, which comes
 * from a second request. Taken and CurrentStep read the cached step; when none is cached they send
 * the step request and read the cache again. GetReward marks the cached step as taken, mails the
 * matching reward to the player as a gift, then has the message set refresh. Reset drops the
 * cached step so the next read requests it again.
 */
using System;
using System.Collections.Generic;

public class DailyRewards : MultiItemSO
{
    /// <summary>
    /// Stays null until GetDailyStepCallback stores a successful result, and again after Reset.
    /// </summary>
    UserDailyRewardsS currenDailyReward;

    public List<DailyReward> list = new List<DailyReward>();
    public bool Taken
    {
        get
        {
            if (currenDailyReward != null)
                return currenDailyReward.taken;
            else
            {
                // A value comes from this request only if the cache is filled by the time
                // GetDailyStep returns; otherwise the getter returns false.
                GetDailyStep(null, GetDailyStepCallback, null);
                if (currenDailyReward != null)
                    return currenDailyReward.taken;

                return false;
            }
        }
    }

    public int CurrentStep
    {
        get
        {
            if (currenDailyReward != null)
                return currenDailyReward.step;
           
            GetDailyStep(null, GetDailyStepCallback, null);
            if (currenDailyReward != null)
                return currenDailyReward.step;

            // Falls back to step 0 when no step could be cached.
            return 0;
        }
    }

    public bool firstConnection;

    protected override void RestoreSet(object so)
    {
        base.RestoreSet(so);
    }

    public override void Add(BaseC item)
    {
        list.Add((DailyReward)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((DailyReward)item);
    }

    /// <summary>
    /// Get Listof DailyReward from the server
    /// </summary>
    /// <param name="param"></param>
    /// <param name="callback"></param>
    /// <param name="userState"></param>
    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
        // The callback array lists UpdateSOCallback ahead of the caller's callback; param is not
        // sent.
        RestIO.instance.Request<DailyRewardsS[]>("DailyRewards", "GetDailyRewards", null, new Action<object, Exception, object>[] { UpdateSOCallback,callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
    }

    private void UpdateSOCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            // A null result, or one of any other type, leaves the current list as it was.
            if (obj != null && obj is DailyRewardsS[])
            {
                DailyRewardsS[] result = (DailyRewardsS[])obj;

                // The list is replaced, not merged, and keeps the server's order.
                list.Clear();
                for(int i=0;i<result.Length;i++)
                {
                    list.Add(result[i].Convert());
                }
            }
        }
        else
        {
            UnityEngine.Debug.Log("Dailyreward error : " + error.Message);
        }
    }

    /// <summary>
    /// Get current Step of daily reward
    /// </summary>
    /// <param name="param"></param>
    /// <param name="callback"></param>
    /// <param name="userState"></param>
    public void GetDailyStep(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
        // Sends the user id from the game manager's player profile; param is ignored.
        RestIO.instance.Request<UserDailyRewardsS>("DailyRewards", "GetStep", GameManager.instance.playerProfil.user.userId, new Action<object, Exception, object>[] { GetDailyStepCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
    }

    private void GetDailyStepCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            if (obj != null && obj is UserDailyRewardsS)
            {
                this.currenDailyReward = (UserDailyRewardsS) obj;
            }
        }
        else
        {
            UnityEngine.Debug.Log("Get Daily step error : " + error.Message);
        }
    }

    /// <summary>
    /// Send reward to player
    /// </summary>
    public void GetReward()
    {
        // Runs once per cached step: the taken flag is set locally before the message is sent, so
        // a second call does nothing.
        if (currenDailyReward != null && !currenDailyReward.taken)
        {
            currenDailyReward.taken = true;

            // Indexes the list by position using step, unlike GetFromStep, which matches each
            // entry's step field.
            DailyReward reward = list[currenDailyReward.step];
            // A reward of type None is still marked taken but sends no message.
            if (reward.type != EmailsS.AttachmentType.None)
            {
                // Sender and destination are both the player, so the reward arrives as a Gift
                // carrying the reward's object id, type and count.
                GameManager.instance.inGameMessages.Send(new EmailsS
                {
                    senderId = GameManager.instance.playerProfil.user.userId,
                    destinationId = GameManager.instance.playerProfil.user.userId,
                    message = "##DailyRewards:DailyRewardMessage##",
                    attachment = new EmailsS.Attachment { attachmentId = reward.objectId, type = reward.type, count = reward.count },
                    type = (int)EmailsS.MessageType.Gift
                }, GetrewardCallback, null, false);
            }
        }
    }

    private void GetrewardCallback(object obj, Exception error, object userState)
    {
        // Refreshes the message set without a loader, whatever the send returned.
        GameManager.instance.inGameMessages.UpdateSO(null, null, null, false);
    }

    public override void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true)
    {
    }


    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }

    public override void DeserializeSet(byte[] data)
    {
        this.list = (List<DailyReward>)ObjectSerializer.ByteArrayToObject(data);
    }

    public DailyReward GetFromStep(int step)
    {
        // Returns the first entry whose step matches, or null when none does.
        return list.Find(daily => daily.step == step);
    }

    public void Reset()
    {
        currenDailyReward = null;
    }
}
