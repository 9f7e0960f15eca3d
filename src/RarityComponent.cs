/*
 * Holds a configured integer value and a loot weight for each of five rarity tiers, both set
 * through Unity serialization. Read-only properties and GetValue expose the values, and
 * GetRandomRarity picks a tier by a weighted random draw over the five weights.
 */
using System;
using UnityEngine;
[System.Serializable]
public class RarityComponent : BaseC
{
    [SerializeField]
    private int uselessValue;
    [SerializeField]
    private int commonValue;
    [SerializeField]
    private int rareValue;
    [SerializeField]
    private int fantasticValue;
    [SerializeField]
    private int legendaryValue;

    [SerializeField]
    private float uselessPercentLoot;
    [SerializeField]
    private float commonPercentLoot;
    [SerializeField]
    private float rarePercentLoot;
    [SerializeField]
    private float fantasticPercentLoot;
    [SerializeField]
    private float legendaryPercentLoot;

    public int Useless
    {
        get
        {
            return uselessValue;
        }
    }

    public int Common
    {
        get
        {
            return commonValue;
        }
    }

    public int Rare
    {
        get
        {
            return rareValue;
        }
    }

    public int Fantastic
    {
        get
        {
            return fantasticValue;
        }
    }

    public int Legendary
    {
        get
        {
            return legendaryValue;
        }
    }

    public int GetValue(Rarity rarity)
    {
        // Returns -1 for any rarity other than the five handled cases.
        int value = -1;
        switch (rarity)
        {
            case Rarity.Useless:
                value = uselessValue;
                break;
            case Rarity.Common:
                value = commonValue;
                break;
            case Rarity.Rare:
                value = rareValue;
                break;
            case Rarity.Fantastic:
                value = fantasticValue;
                break;
            case Rarity.Legendary:
                value = legendaryValue;
                break;
        }
        return value;
    }

    public Rarity GetRandomRarity()
    {
        Rarity rarity = Rarity.Legendary;
        // The weights need not add up to 100; the draw spans their total, so each tier's chance is
        // its own weight divided by that sum.
        float sum = UnityEngine.Random.Range(0f, uselessPercentLoot + commonPercentLoot + rarePercentLoot
      + fantasticPercentLoot + legendaryPercentLoot);
        // Each check compares against a running total. With weights 50, 30, 15, 4 and 1, a draw of
        // 82 fails 50 and 80, then passes 95, giving Rare; a draw of 99 or more falls through to
        // Legendary. If every weight is zero, the draw is 0 and the result stays Legendary.
        if (sum < uselessPercentLoot)
            rarity = Rarity.Useless;
        else if(sum < uselessPercentLoot + commonPercentLoot)
            rarity = Rarity.Common;
        else if (sum < uselessPercentLoot + commonPercentLoot + rarePercentLoot)
            rarity = Rarity.Rare;
        else if (sum < uselessPercentLoot + commonPercentLoot + rarePercentLoot + fantasticPercentLoot)
            rarity = Rarity.Fantastic;
        return rarity;
    }
}
