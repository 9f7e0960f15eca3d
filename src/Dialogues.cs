/*
 * Holds Dialogue entries together with a speaker set, and finds a dialogue by its step number.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Dialogues : MultiItemSO {

    public DialogueSpeakers speakers;
    public List<Dialogue> list = new List<Dialogue>();

    public override void Add(BaseC item)
    {
    }

    public override void Remove(BaseC item)
    {
        
    }

    public Dialogue GetFromStep(int _DialogueStep)
    {
        // Returns the first match, or null.
        return list.Find(match => match.step == _DialogueStep);
    }
}
