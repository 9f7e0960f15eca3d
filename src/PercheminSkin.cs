/*
 * Serializable sprite set for each visual piece of a perchemin; the Part enum names those pieces,
 * covering the roll, the sheet, the borders, the rod and the end parts.
 */
using System;

using UnityEngine;
[System.Serializable]
public class PercheminSkin : BaseC
{
    public enum Part { RollSheet, RollBorder, PercheminSheet, PercheminBorder, Rod, EndBorder, EndSheet };
    public Sprite rollSheet;
    public Sprite percheminSheet;
    public Sprite percheminEndSheet;
    public Sprite rollBorder;
    public Sprite percheminBorder;
    public Sprite percheminEndBorder;
    public Sprite rod;
}
