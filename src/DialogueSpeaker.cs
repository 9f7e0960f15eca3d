// Missing game type, written from its callers: item of DialogueSpeakers, a character who speaks in dialogues, with its expressions.
using System;
using UnityEngine;

[Serializable]
public class DialogueSpeaker : BaseC
{
    /// A face drawn over the speaker: its sprite and where it sits.
    [Serializable]
    public class Expression
    {
        public Sprite expression;
        public Vector2 size;
        public Vector2 position;
        public float angle;
    }

    public string speakerName = string.Empty;
    public Sprite speakerSkin;
    public Expression[] expressions = new Expression[0];
}
