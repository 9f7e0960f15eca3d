// Missing game type, written from its callers: the connection state of a player record (bots are Offline).
public enum PlayerState
{
    Offline
}
