// Missing game type, written from its callers: the quests (GameManager.quests), advanced by the game events they count.
using System.Collections.Generic;
using UnityEngine;

public class Quests : MultiItemSO
{
    public List<QuestItem> list = new List<QuestItem>();

    /// A game event happened `count` times: the quests counting it advance (GoogleEvents.eventIncremented).
    public void IncrementQuests(string eventId, int count)
    {
        foreach (QuestItem quest in list.FindAll(q => q.eventId == eventId))
            quest.currentStep = Mathf.Min(quest.totalStep, quest.currentStep + count);
    }
}
