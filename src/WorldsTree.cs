// Missing game type, written from its callers: the PVE map (data/WorldsTree.json), worlds holding floors holding stages; ids are
// unique over the three levels. It counts the stars the player has won.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldsTree : ScriptableObject
{
	public List<WorldInfo> worlds = new List<WorldInfo>();

	public WorldInfo FindWorld(int id)
	{
		return worlds.Find(w => w.id == id);
	}

	public FloorInfo FindFloor(int id)
	{
		foreach (WorldInfo world in worlds)
		{
			FloorInfo floor = world.childs.Find(f => f.id == id);
			if (floor != null)
			{
				floor.parent = world;
				return floor;
			}
		}
		return null;
	}

	public StageInfo FindStage(int id)
	{
		foreach (WorldInfo world in worlds)
			foreach (FloorInfo floor in world.childs)
			{
				StageInfo stage = floor.childs.Find(s => s.id == id);
				if (stage != null)
				{
					floor.parent = world;
					stage.parent = floor;
					return stage;
				}
			}
		return null;
	}

	/// Adds or replaces a world, keeping the floors of the one it replaces.
	public void AddWorld(WorldInfo world)
	{
		WorldInfo old = FindWorld(world.id);
		if (old != null)
		{
			if (world.childs.Count == 0) world.childs = old.childs;
			worlds.Remove(old);
		}
		worlds.Add(world);
		world.UpdateStars();
	}

	public void AddFloor(FloorInfo floor, int parentId)
	{
		WorldInfo world = FindWorld(parentId);
		if (world == null) return;
		floor.parentId = parentId;
		floor.parent = world;
		world.AddChild(floor);
	}

	public void AddStage(StageInfo stage, int parentId)
	{
		FloorInfo floor = FindFloor(parentId);
		if (floor == null) return;
		stage.parentId = parentId;
		stage.parent = floor;
		floor.AddChild(stage);
		floor.parent.UpdateStars();
	}

	public void RemoveFloor(int id)
	{
		foreach (WorldInfo world in worlds)
			if (world.CheckExistence(id))
				world.RemoveChild(id);
	}

	public void RemoveStage(int id)
	{
		foreach (WorldInfo world in worlds)
			foreach (FloorInfo floor in world.childs)
				floor.RemoveChild(id);
		UpdateStars();
	}

	/// Removes the floor or stage of that id from any parent but the given one (it is being moved there).
	public void RemoveInOtherParent(int id, int parentId)
	{
		foreach (WorldInfo world in worlds)
		{
			if (world.id != parentId && world.CheckExistence(id))
				world.RemoveChild(id);
			foreach (FloorInfo floor in world.childs)
				if (floor.id != parentId)
					floor.RemoveChild(id);
		}
		UpdateStars();
	}

	public void UpdateStars()
	{
		foreach (WorldInfo world in worlds)
			world.UpdateStars();
	}

	public int GetAcquiredStars()
	{
		UpdateStars();
		int stars = 0;
		foreach (WorldInfo world in worlds)
			stars += world.stars.current;
		return stars;
	}

	public void ClearTree()
	{
		worlds.Clear();
	}

	public PVE.ParentLiteInfo[] GetWorldsAsLiteArray()
	{
		return worlds.ConvertAll(w => new PVE.ParentLiteInfo { id = w.id, name = w.Name }).ToArray();
	}

	public PVE.ParentLiteInfo[] GetFloorsAsLiteArray()
	{
		List<PVE.ParentLiteInfo> floors = new List<PVE.ParentLiteInfo>();
		foreach (WorldInfo world in worlds)
			foreach (FloorInfo floor in world.childs)
				floors.Add(new PVE.ParentLiteInfo { id = floor.id, name = floor.Name });
		return floors.ToArray();
	}
}
