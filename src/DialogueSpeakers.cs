/*
 * Holds DialogueSpeaker entries; Add and Remove are empty, so the list changes only through direct
 * access.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DialogueSpeakers : MultiItemSO
{
    public List<DialogueSpeaker> list = new List<DialogueSpeaker>();

    public override void Add(BaseC item)
    {
    }

    public override void Remove(BaseC item)
    {
        
    }
}
