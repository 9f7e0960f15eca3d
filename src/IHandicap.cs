// Missing game type, written from its callers: a jinrai handicap (the "Handicap" variant) or its neutral twin (the "Normal" variant).
public interface IHandicap
{
    /// Rolls the handicap with the jinrai's parameters; false when it failed.
    bool Init(string[] parameters, int duration, Player player);

    object[] Execute(object[] parameters, Handicapable currentObject);

    string GetDescription();
}
