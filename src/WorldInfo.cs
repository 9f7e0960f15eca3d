using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WorldInfo : BaseC
{
	/// <summary>
	/// The stars for the world info (if no child, set stars to null).
	/// </summary>
	public PVE.StarsStatus stars;
	public List<FloorInfo> childs = new List<FloorInfo>();

	/// <summary>
	/// The name of the unity scene.
	/// </summary>
	public string sceneName = string.Empty;

	/// <summary>
	/// Adds the child, WITHOUT resetting the stars status for this world (MUST BE correctly initialized).
	/// </summary>
	/// <param name="child">Child.</param>
	public void AddChild(FloorInfo child)
	{
		var found = false;


		for(int i = 0; i < childs.Count; i++)
		{
			// A matching id copies fields onto the existing entry and keeps its list position, so
			// ids stay unique.
			if(childs[i].id == child.id)
			{
				childs[i].Name = child.Name;
				childs[i].id = child.id;
				childs[i].parentId = child.parentId;
				childs[i].sceneName = child.sceneName;
				childs[i].stars = child.stars;

				found = true;
				break;
			}
		}

		if(!found)
		{
			childs.Add(child);
		}

		// Totals are recomputed after every add, including a replacement of an existing entry.
		UpdateStars();

	}

	public void RemoveChild(int id)
	{

		// Only the first matching id is removed; an unknown id leaves the list unchanged.
		for(int i = 0; i < childs.Count; i++)
		{
			if(childs[i].id == id)
			{
				childs.RemoveAt(i);
				break;
			}
		}

		UpdateStars();

	}

	public bool CheckExistence(int id)
	{
	
		for(int i = 0; i < childs.Count; i++)
		{
			if(childs[i].id == id)
			{
				return true;
			}
		}
		return false;
	}

	public void UpdateStars()
	{
		// stars must already exist. It is reset, then summed over children.
		stars.current = 0;
		stars.total = 0;
		for(int i = 0; i < childs.Count; i++)
		{
			// Each child refreshes first. For example, floors at 2/3 and 1/3 give 3/6.
			childs[i].UpdateStars();
			stars.current += childs[i].stars.current;
			stars.total += childs[i].stars.total;
		}
	}
}
