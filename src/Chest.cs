// Missing game type, written from its callers: item of Chests, a chest and the chances of what it holds.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Chest : BaseC
{
    /// <summary>
    /// The draw gives a rarity only to Weapon and Shield contents, and fills an itemId of -1 only
    /// for Weapon, Shield and PassiveBonus; other types keep the itemId they were written with.
    /// </summary>
    public enum ChestItemTypes
    {
        Weapon,
        Shield,
        SpiritRunes,
        PassiveBonus,
        JinraiParchment
    }

    /// One possible content (itemId -1: any item of that type) and its chance; drawn copies carry the rarity drawn.
    [Serializable]
    public class ChestItem
    {
        public ChestItemTypes type;
        public int itemId = -1;
        public int count = 1;
        public float chance = 1f;
        public Rarity rarity;

        public ChestItem Clone()
        {
            return (ChestItem)MemberwiseClone();
        }
    }

    public int skinId;

    public ChestSkin Skin
    {
        get { return GameManager.instance.chestSkins != null ? GameManager.instance.chestSkins.GetFromId(skinId) : null; }
    }
    public List<ChestItem> items = new List<ChestItem>();
    // Chance of each rarity for an equipment (index = (int)Rarity).
    public float[] rarityChances = new float[] { 40f, 30f, 18f, 9f, 3f };

    /// Draws one content. The factors raise the chances of specific items (itemId set), of higher rarities and of equipment.
    public ChestItem GetRandomChestItem(float globalRaiserChanceSpecificFactor = 0f, float globalRaiserChanceRarityFactor = 0f, float globalRaiserChanceTypeFactor = 0f)
    {
        if (items == null || items.Count == 0)
            return null;

        // Each weight is the item's chance, times 1 + the specific factor when itemId is set,
        // times 1 + the type factor for a weapon or shield, never below 0; e.g. chance 2, itemId
        // 5, weapon, both factors 0.5 gives 2 * 1.5 * 1.5 = 4.5.
        float[] weights = new float[items.Count];
        float sum = 0f;
        for (int i = 0; i < items.Count; i++)
        {
            float weight = items[i].chance;
            if (items[i].itemId >= 0)
                weight *= 1f + globalRaiserChanceSpecificFactor;
            if (items[i].type == ChestItemTypes.Weapon || items[i].type == ChestItemTypes.Shield)
                weight *= 1f + globalRaiserChanceTypeFactor;
            weights[i] = Mathf.Max(0f, weight);
            sum += weights[i];
        }

        // The clone takes the rarity and itemId set below, so the chest's own entry keeps itemId
        // -1 for later draws.
        ChestItem drawn = items[PickIndex(weights, sum)].Clone();
        if (drawn.type == ChestItemTypes.Weapon || drawn.type == ChestItemTypes.Shield)
        {
            drawn.rarity = DrawRarity(globalRaiserChanceRarityFactor);
            if (drawn.itemId < 0)
            {
                Equipments set = drawn.type == ChestItemTypes.Weapon ? GameManager.instance.weapons : GameManager.instance.shields;
                Equipment equipment = set != null ? set.GetRandomWeapon() : null;
                // itemId stays -1 when the set is missing or yields no equipment.
                drawn.itemId = equipment != null ? equipment.id : -1;
            }
        }
        else if (drawn.type == ChestItemTypes.PassiveBonus && drawn.itemId < 0 && GameManager.instance.passiveBonuses != null)
        {
            PassiveBonus bonus = GameManager.instance.passiveBonuses.GetRandomPassive();
            drawn.itemId = bonus != null ? bonus.id : -1;
        }
        return drawn;
    }

    Rarity DrawRarity(float raiseFactor)
    {
        float[] weights = new float[rarityChances.Length];
        float sum = 0f;
        for (int r = 0; r < weights.Length; r++)
        {
            // Rarity r weighs rarityChances[r] * (1 + raiseFactor * r), so the factor favors later
            // rarities; with 0.5 the defaults 40, 30, 18, 9, 3 become 40, 45, 36, 22.5, 9.
            weights[r] = Mathf.Max(0f, rarityChances[r] * (1f + raiseFactor * r));
            sum += weights[r];
        }
        // The clamp caps the index at Legendary if rarityChances holds more entries than there are
        // rarities.
        return (Rarity)Mathf.Clamp(PickIndex(weights, sum), 0, (int)Rarity.Legendary);
    }

    static int PickIndex(float[] weights, float sum)
    {
        // The draw walks the weights, subtracting each; with weights 1 and 3 a draw of 2.5 lands
        // on index 1, and zero weights are never picked unless every weight is zero, when the last
        // index is returned.
        float draw = UnityEngine.Random.Range(0f, sum);
        for (int i = 0; i < weights.Length; i++)
        {
            if (draw < weights[i])
                return i;
            draw -= weights[i];
        }
        return weights.Length - 1;
    }
}
