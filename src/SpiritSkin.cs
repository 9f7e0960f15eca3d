/*
 * Gets the skin sprite by looking up the spirit by spiritId in the GameManager and asking it for
 * the skin named after this object; returns null when there is no GameManager instance.
 */
using System;
using UnityEngine;
[System.Serializable]
public class SpiritSkin : BaseC
{
    public int spiritId;
    public Rarity rarity;
    public bool canRandom;

    public Sprite Skin
    {
        get
        {
            Sprite spirit = null;

            if (GameManager.instance != null)
            {
                Spirit sp = GameManager.instance.spirits.GetFromId(spiritId);
                spirit = sp.GetSkin(name);
            }            

            return  spirit;
        }
    }
}
