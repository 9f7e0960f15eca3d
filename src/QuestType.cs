// Missing game type, written from its callers: kind of a Google quest, parsed from the number that opens the quest's description.
public enum QuestType
{
    None
}
