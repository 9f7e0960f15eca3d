/*
 * Serializable link between a jinrai id and level and a spirit id.
 */
using System;
using UnityEngine;
[System.Serializable]
public class SpiritJinRai : BaseC
{
    public int jinraiId;
    public int jinraiLvl;
    public int spiritId;
}
