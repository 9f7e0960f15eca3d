// Missing game type, written from its callers: comparison operators written in data (tutorial triggers, achievement watchers).
namespace BKComparison
{
    public enum ComparativeKey
    {
        EQ,
        NE,
        GT,
        GE,
        LT,
        LE
    }
}
