// Missing game type, written from its callers: a floor of a PVE world, holding stages (sibling of WorldInfo).
using System;
using System.Collections.Generic;

[Serializable]
public class FloorInfo : BaseC
{
	public PVE.StarsStatus stars;
	public List<StageInfo> childs = new List<StageInfo>();
	public string sceneName = string.Empty;

	public int parentId = -1;
	[NonSerialized]
	public WorldInfo parent;

	/// Adds or replaces a stage.
	public void AddChild(StageInfo child)
	{
		int index = childs.FindIndex(c => c.id == child.id);
		if (index >= 0)
			childs[index] = child;
		else
			childs.Add(child);
		UpdateStars();
	}

	public void RemoveChild(int id)
	{
		childs.RemoveAll(c => c.id == id);
		UpdateStars();
	}

	public void UpdateStars()
	{
		stars.current = 0;
		stars.total = 0;
		for (int i = 0; i < childs.Count; i++)
		{
			stars.current += childs[i].stars.current;
			stars.total += childs[i].stars.total;
		}
	}
}
