// Missing game type, written from its callers: the forge confirmation popup of the spirit equipment screen.
using UnityEngine;
using UnityEngine.UI;

public class PopUpForge : PopUpSell
{
    public static PopUpForge instance;

    public SpiritEquipmentItem equipmentItem;
    public Text statsText;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// Shows the equipment's stats and asks the forge price.
    public void Display(SpiritEquipmentItem item, StatModifierStruct[] stats)
    {
        equipmentItem = item;
        if (statsText != null)
        {
            statsText.text = string.Empty;
            for (int i = 0; i < stats.Length; i++)
                statsText.text += (i > 0 ? "\n" : string.Empty) + stats[i].statString;
        }
        if (item != null && item.userEquipment != null)
            SetSellingPrice(item.userEquipment.GetForgeCost());
    }
}
