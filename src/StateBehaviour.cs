// Missing game type, written from its callers: which side of an animator state an event is sent on.
public enum StateBehaviour
{
    Enter,
    Exit,
    Both
}
