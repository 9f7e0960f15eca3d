/*
 * Groups a list of quest ids under one icon; ContainsID tests membership in that list. Reading
 * Icon overwrites the inherited path with "QuestIcon/" plus the name before it loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class QuestIcon : BaseC
{
    public List<string> questUnicIds;

    public QuestIcon():base()
    {
        questUnicIds = new List<string>();
    }

    public Sprite Icon
    {
        get
        {
            path = "QuestIcon/" + name;
            return GetPathObject<Sprite>();
        }
    }

    public bool ContainsID(string unicQuestId)
    {
        return questUnicIds.Contains(unicQuestId);
    }
}
