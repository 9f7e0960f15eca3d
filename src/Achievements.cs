// Missing game type, written from its callers: the achievements (GameManager.achievements), followed by watchers and Google Play.
using System;
using System.Collections.Generic;

public class Achievements : MultiItemSO
{
    public List<AchievementItem> list = new List<AchievementItem>();

    /// The achievement reached with the rank of that name (its watcher attributes name the rank).
    public AchievementItem GetRankAchievement(string rankName)
    {
        return list.Find(a => a.watcherAttributes != null
            && Array.Exists(a.watcherAttributes, attribute => string.Equals(attribute, rankName, StringComparison.OrdinalIgnoreCase)));
    }
}
