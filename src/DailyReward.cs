// Missing game type, written from its callers: item of DailyRewards, the reward of one day (the fields of DailyRewardsS).
using System;

[Serializable]
public class DailyReward : BaseC
{
    public EmailsS.AttachmentType type;
    public int objectId;
    public int step;
    public int count;
}
