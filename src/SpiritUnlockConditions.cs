/*
 * Serializable unlock requirements for a spirit: a cost, several minimum counts, a defeated boss
 * id and an equipment requirement; the thresholds and the equipment id start at -1.
 */
using System;

[System.Serializable]
public class SpiritUnlockConditions : BaseC
{
    public int cost;

    public int minLevel = -1;
    public int minCountStars = -1;
    public int bossIdDefeated = -1;

    public int minWinCount = -1;
    public int minCountPaper = -1;
    public int minCountRock = -1;
    public int minCountScissors = -1;

    public EquipmentType equipmentType = EquipmentType.Shield;
    public int equipmentId = -1;

    /// <summary>
    /// Private, so no outside code can call it; it sets the same values as the field initializers.
    /// </summary>
    private SpiritUnlockConditions() : base()
    {
        this.minLevel = -1;
        this.minCountStars = -1;
        this.bossIdDefeated = -1;
        this.minWinCount = -1;
        this.minCountPaper = -1;
        this.minCountRock = -1;
        this.minCountScissors = -1;
        this.equipmentType = EquipmentType.Shield;
        this.equipmentId = -1;
    }
}
