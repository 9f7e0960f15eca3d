// Missing game type, written from its callers: a jinrai type's category.
// Attack is the default value and the three categories index 3-entry arrays (PhasePre0JinraisSelection, jinraiColors); None is "no jinrai".
public enum JinRaiCategory
{
    Attack,
    Defense,
    Magic,
    None
}
