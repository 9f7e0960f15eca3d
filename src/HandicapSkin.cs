// Missing game type, written from its callers: item of HandicapSkins, the life-bar icon of a handicap type.
using System;
using UnityEngine;

[Serializable]
public class HandicapSkin : BaseC
{
    // Part of the IHandicap class name, e.g. "DamagesOnTime".
    public string handicapType;

    public Sprite icon
    {
        get { return GetObject<Sprite>("icon"); }
    }
}
