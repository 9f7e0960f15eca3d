/*
 * Serializable daily reward record with AttachmentType from EmailsS, brought in by the static
 * using. Convert copies all five fields into a new DailyReward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static EmailsS;

[Serializable()]
public class DailyRewardsS
{
    public Int32 id;

    public AttachmentType type;

    public Int32 objectId;

    public Int32 step;

    public Int32 count;

    /// <summary>
    /// Returns a fresh DailyReward on each call, built from the current field values.
    /// </summary>
    public DailyReward Convert()
    {
        return new DailyReward
        {
            id = id,
            type = type,
            objectId = objectId,
            step = step,
            count = count
        };
    }
}
