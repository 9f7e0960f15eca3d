// Missing game type, written from its callers: a progress bar's range and its move from last to current.
public struct ProgressValue
{
    public int min;
    public int max;
    public int last;
    public int current;
}
