// Missing game type (design data of TutorialObject.infos), data/TutorialInfos.json: the steps of every tutorial, in order, each
// naming its tutorial (the TutorialObject class), the object it isolates under the fog, whether it pauses the game and its dialogue.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialInfos : ScriptableObject
{
    [Serializable]
    public class Info
    {
        public string tutorial;
        public string stepName;
        // Name of the object shown above the fog; none: no fog.
        public string isolate;
        public bool pauseTime;
        // The Dialogues asset the step shows; none: no new dialogue.
        public string dialogue;
    }

    public List<Info> list = new List<Info>();

    public int GetIDFromStep(string stepName)
    {
        return list.FindIndex(i => i.stepName == stepName);
    }

    /// The steps of one tutorial.
    public TutorialInfos For(string tutorial)
    {
        TutorialInfos infos = CreateInstance<TutorialInfos>();
        infos.list = list.FindAll(i => i.tutorial == tutorial);
        return infos;
    }
}
