using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Container class <UnityEngine.Color> used to identify color related to rarity
/// </summary>
[System.Serializable]
public class EquipmentRarityColors : MultiItemSO
{
    /// <summary>
    /// Add and Remove ignore BaseC items because this list holds Color values.
    /// </summary>
    public List<Color> list = new List<Color>();

    public override void Add(BaseC item)
    {
    }

    public override void Remove(BaseC item)
    {
        
    }
}
