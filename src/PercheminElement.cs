/*
 * Serializable data for a perchemin element: its part, rarity, level, icon and skin id, plus a
 * private StatModifier.
 */
using System;

using UnityEngine;

[System.Serializable]
public class PercheminElement : BaseC
{
    public PercheminSkin.Part part;
    public Rarity rarity;
    public int level;
    public Sprite icon;
    StatModifier statistics;
    public int skinId;
}
