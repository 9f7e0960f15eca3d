/*
 * Serializable grouping of multi items and base items under a family name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FamilyElements {
	public string familyName = string.Empty;
	public List<MultiItemSO> Multis = new List<MultiItemSO> ();
	public List<BaseSO> Bases = new List<BaseSO>();
}
