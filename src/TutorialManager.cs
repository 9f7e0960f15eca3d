// Missing game type, written from its callers: the game's entry to the running tutorial (a TutorialObject registers itself while
// it runs); without one, questions answer no and steps are ignored.
public static class TutorialManager
{
    private static TutorialObject _current;

    public static TutorialObject CurrentTutorial
    {
        get { return _current != null ? _current : null; }
    }

    public static bool IsPresent
    {
        get { return CurrentTutorial != null; }
    }

    internal static void Register(TutorialObject tutorial)
    {
        _current = tutorial;
    }

    internal static void Unregister(TutorialObject tutorial)
    {
        if (ReferenceEquals(_current, tutorial))
            _current = null;
    }

    /// Tells the tutorial that something happened (null: go on to its next step).
    public static void TutorialNextStep(string message = null)
    {
        if (IsPresent)
            _current.NextStep(message);
    }

    public static bool TutorialQuestion(string question)
    {
        return IsPresent && _current.YesNoQuestion(question);
    }

    public static object TutorialGetValue(string name)
    {
        return IsPresent ? _current.GetValue(name) : null;
    }
}
