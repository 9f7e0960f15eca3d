// Missing game type, written from its callers: the part of a spirit animation an animator state plays.
public enum StateType
{
    Start,
    End,
    Cycle
}
