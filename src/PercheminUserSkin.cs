/*
 * Serializable record with one integer id per perchemin piece (sheets, borders, rod, end sheet and
 * end border); it has no logic.
 */
using System;

using UnityEngine;
[System.Serializable]
public class PercheminUserSkin : BaseC
{
    public int percheminSheetId;
    public int rollSheetId;
    public int percheminBorderId;
    public int rollBorderId;
    public int rodId;
    public int endSheetId;
    public int endBorderId;
}
