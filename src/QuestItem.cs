using System;
using UnityEngine;
/// <summary>
/// Serializable quest data with steps, reward and the id of the previous quest.
/// </summary>
[System.Serializable]
public class QuestItem:BaseC
{
    public string description;
    public string unicId;
    public int currentStep;//must to be the first step, next steps is stocked
    public int totalStep;
    public Sprite icon;
    public Sprite rewardIcon;
    public int rewardCount;
    public string eventId;
    public QuestType type;
    public string previousQuestId;
}
