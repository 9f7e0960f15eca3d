/*
 * Saved progress asset holding a list of PVE star records, initially empty.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ProgressSave : BaseSO
{
	public List<PVE.StarsSave> starsSaves = new List<PVE.StarsSave>();
}
