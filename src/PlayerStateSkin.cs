/*
 * Resolves the buff and debuff sprites for a stat modifier type by building a resource path from
 * the type's name. When no sprite is found for that type, it falls back to the matching sprite in
 * the Default folder.
 */
using System;
using UnityEngine;
[System.Serializable]
public class PlayerStateSkin : BaseC
{
    public StatModifier.ModifierType stateType;

    public Sprite Buff
    {
        get
        {
            Sprite sprite = GetPathObject<Sprite>("PlayerStateSkin/" + stateType.ToString() + "/buff");
            if (sprite == null)
                sprite = GetPathObject<Sprite>("PlayerStateSkin/Default/buff");

            return sprite;
        }
    }

    public Sprite Debuff
    {
        get
        {
            Sprite sprite = GetPathObject<Sprite>("PlayerStateSkin/" + stateType.ToString() + "/debuff");
            if (sprite == null)
                sprite = GetPathObject<Sprite>("PlayerStateSkin/Default/debuff");

            return sprite;
        }
    }
}
