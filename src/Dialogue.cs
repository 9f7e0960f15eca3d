// Missing game type, written from its callers: item of Dialogues, one line of a dialogue (its step in the dialogue, who says it, how).
using System;
using UnityEngine;

[Serializable]
public class Dialogue : BaseC
{
    public int step;
    public DialogueSpeaker speaker;
    public bool isLeft;
    public int expressionID = -1;
    // The text; "##Sheet:Key##" parts are translated.
    public string spitch = string.Empty;

    public bool isInteractive;
    // When the line is left, it tells the tutorial skipMessage.
    public bool isTutorialSkipper;
    public string skipMessage;

    public bool useBubble;
    public Vector2 bubblePosition;
    public bool useLetterTime = true;

    public string GetTranslatedSpitch()
    {
        return TranslationManager.Parse(spitch);
    }
}
