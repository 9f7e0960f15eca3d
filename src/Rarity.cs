// Missing game type, written from its callers: item rarity, in the order of RarityComponent's values.
public enum Rarity
{
    Useless,
    Common,
    Rare,
    Fantastic,
    Legendary
}
