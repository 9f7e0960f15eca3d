// Missing game type, written from its callers: a stage of a PVE floor: the fight against an AI, its challenges, loots and stars.
using System;
using System.Collections.Generic;

[Serializable]
public class StageInfo : BaseC
{
	public PVE.StarsStatus stars;
	public string sceneName = string.Empty;

	public int parentId = -1;
	[NonSerialized]
	public FloorInfo parent;

	public int iaId = -1;
	public int requiredPlayersCount = 1;
	public List<int> challengesId = new List<int>();
	public List<PVE.Loot> loots = new List<PVE.Loot>();
}
