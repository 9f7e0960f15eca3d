// Missing game type, written from its callers: item of ChestSkins, the look of a chest.
using System;
using UnityEngine;

[Serializable]
public class ChestSkin : BaseC
{
    public Sprite Skin
    {
        get { return GetObject<Sprite>("skin"); }
    }
}
