// Missing game type, written from its callers: kind of a passive bonus (only stored in PassiveBonus.type).
public enum PassiveBonusType
{
    None
}
