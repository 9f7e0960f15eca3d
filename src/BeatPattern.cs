// Missing game type, written from its callers: item of BeatPatterns (parchment creator tool).
using System;

[Serializable]
public class BeatPattern : BaseC
{
    public enum PatternDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    public PatternDifficulty patternDifficulty;
}
