/*
 * Edits one entry of a WorldsTree, with type choosing whether world, floor or stage data is
 * handled. OnTypeChange binds the private and public delegates to the matching Update, Save,
 * CanSave and parent methods. Both refresh methods call it first, so after a type change the
 * delegates follow only once a refresh or OnTypeChange runs. The refresh methods pull values for
 * id from the tree into the local info objects, and the Save methods write the local object back
 * into the tree under id. Update runs the bound per-type callback every frame.
 */
using System;
using UnityEngine;

public class MapSetting : MonoBehaviour
{
	/// <summary>
	/// Starts as None, for which OnTypeChange binds no delegate.
	/// </summary>
	public PVE.MapType type = PVE.MapType.None;
	/// <summary>
	/// -1 means no id is set; every CanSave method returns false for it.
	/// </summary>
	public Int32 id = -1;

	/// <summary>
	/// Bound by OnTypeChange and run by Update each frame while it is not null.
	/// </summary>
	Func<Int32> UpdateSpecific;
	/// <summary>
	/// Bound only for Floor, which offers worlds, and Stage, which offers floors; World binds
	/// neither this nor SetParent.
	/// </summary>
	public Func<PVE.ParentLiteInfo[]> GetAvailableParents;
	public Func<Int32, Int32> SetParent;

	/// <summary>
	/// Bound by OnTypeChange for World, Floor and Stage.
	/// </summary>
	public Func<Int32> Save;
	public Func<Boolean> CanSave;

	/// <summary>
	/// All three may be set at once; type picks which one Save writes, while both refresh methods
	/// update each one that is not null.
	/// </summary>
	[SerializeField] public WorldInfo world;
	[SerializeField] public FloorInfo floor;
	[SerializeField] public StageInfo stage;
	
	[SerializeField] public WorldsTree worldsData;
	[SerializeField] public WorldsIdGenerator idGenerator;

	/// <summary>
	/// RefreshQuick binds the delegates for the current type, so they are ready from the first
	/// frame.
	/// </summary>
	void Start ()
	{
        RefreshQuick();
	}

	void Update ()
	{
		if( UpdateSpecific != null)
		{
			UpdateSpecific();
		}
	}
    /// <summary>
    /// Dispatches to the deinit method of the current type; None matches no case and does nothing.
    /// </summary>
    public void OnDestroy()
    {
        switch( type)
        {
            case PVE.MapType.World:
            {
                DeinitWorld();
                break;
            }
            case PVE.MapType.Floor:
            {
                DeinitFloor();
                break;
            }
            case PVE.MapType.Stage:
            {
                DeinitStage();
                break;
            }
        }
    }

	void InitWorld()
	{
	}

	Int32 UpdateWorld()
	{
		return 1;
	}

    void DeinitWorld()
    {
    }
	Boolean CanSaveWorld()
	{
		return world.name != string.Empty && id != -1;
	}

	/// <summary>
	/// Refreshes first and stamps id on the local world, then removes id from the floor and stage
	/// collections before adding, so the same id is not also left under another kind.
	/// </summary>
	Int32 SaveWorld()
	{
        RefreshQuick();
		world.id = id;
        worldsData.UpdateStars();
		worldsData.RemoveFloor(id);
		worldsData.RemoveStage(id);
		
		worldsData.AddWorld(world);
		return 1;
	}

	void InitFloor()
	{
	}

	Int32 UpdateFloor()
	{
		return 1;
	}

    void DeinitFloor()
    {
    }
	Boolean CanSaveFloor()
	{
		// A floor also needs a parent world, which stays null when SetFloorParent's lookup returns
		// nothing.
		return floor.name != string.Empty && id != -1 && floor.parent != null;
	}

	Int32 SaveFloor()
	{
        RefreshQuick();
		floor.id = id;
        worldsData.UpdateStars();
		// Clears id from any other parent before AddFloor places the floor under parentId.
		worldsData.RemoveInOtherParent( id, floor.parentId);
		
		worldsData.AddFloor( floor, floor.parentId);

		return 1;
	}

	/// <summary>
	/// parentId is stored even when the lookup yields null; in that case CanSaveFloor stays false
	/// through the parent check.
	/// </summary>
	Int32 SetFloorParent( Int32 parentId)
	{
		floor.parent = worldsData.FindWorld(parentId);
		floor.parentId = parentId;
		return 1;
	}


	void InitStage()
	{
	}


	Int32 UpdateStage()
	{
		return 1;
	}

    void DeinitStage()
    {
    }
	Boolean CanSaveStage()
	{
		// A stage also needs a parent floor and an iaId other than -1.
		return stage.name != string.Empty && id != -1 && stage.parent != null &&  stage.iaId != -1;
	}

	Int32 SaveStage()
	{
        RefreshQuick();
		stage.id = id;
		
		worldsData.UpdateStars();
		worldsData.RemoveInOtherParent(id, stage.parentId);
		
		worldsData.AddStage( stage, stage.parentId);

		return 1;
	}

	Int32 SetStageParent(Int32 parentId)
	{
		// Stage parents are floors, looked up by id in the same tree.
		stage.parent = worldsData.FindFloor(parentId);
		stage.parentId = parentId;

		return 1;
	}

	public void UpdateSO()
	{

	}

	/// <summary>
	/// Rebinds the delegates for the current type; both refresh methods call it first.
	/// </summary>
	public void OnTypeChange()
	{
		switch( type)
		{
			case PVE.MapType.World:
			{
				UpdateSpecific = UpdateWorld;
				Save = SaveWorld;
				CanSave = CanSaveWorld;
				break;
			}
			case PVE.MapType.Floor:
			{
				UpdateSpecific = UpdateFloor;
				GetAvailableParents = worldsData.GetWorldsAsLiteArray;
				Save = SaveFloor;
				CanSave = CanSaveFloor;
				SetParent = SetFloorParent;
				break;
			}
			case PVE.MapType.Stage:
			{
				UpdateSpecific = UpdateStage;
				GetAvailableParents = worldsData.GetFloorsAsLiteArray;
				Save = SaveStage;
				CanSave = CanSaveStage;
				SetParent = SetStageParent;
				break;
			}
		}
	}

    /// <summary>
    /// Copies every stored field for id from the tree into each local object that is not null; when
    /// the tree returns nothing for id, that object keeps its current values.
    /// </summary>
    public void AwakeRefresh()
    {
        OnTypeChange();
        worldsData.UpdateStars();

        if(world != null)
        {
            WorldInfo found = worldsData.FindWorld(id);
            if(found != null)
            {
                world.stars.current = found.stars.current;
                world.stars.total = found.stars.total;
                world.stars.required = found.stars.required;
                world.Name = found.Name;
                world.sceneName = found.sceneName;
            }
        }

        if(floor != null)
        {
            FloorInfo found = worldsData.FindFloor(id);
            if(found != null)
            {
                floor.stars.current = found.stars.current;
                floor.stars.total = found.stars.total;
                floor.stars.required = found.stars.required;
                floor.parentId = found.parentId;
                floor.parent = found.parent;
                floor.Name = found.Name;
                floor.sceneName = found.sceneName;
            }
        }

        if(stage != null)
        {
            StageInfo found = worldsData.FindStage(id);
            if(found != null)
            {
                stage.stars.current = found.stars.current;
                stage.stars.total = found.stars.total;
                stage.stars.required = found.stars.required;
                stage.parentId = found.parentId;
                stage.parent = found.parent;
                stage.iaId = found.iaId;
                stage.requiredPlayersCount = found.requiredPlayersCount;
                stage.Name = found.Name;
                stage.sceneName = found.sceneName;
                stage.challengesId = found.challengesId;
                stage.loots = found.loots;
            }
        }
    }
    /// <summary>
    /// Lighter refresh that copies only star counters: current and total for world and floor, but
    /// only current for stage.
    /// </summary>
    public void RefreshQuick()
    {
        OnTypeChange();
        worldsData.UpdateStars();

        if(world != null)
        {
            WorldInfo found = worldsData.FindWorld(id);
            if(found != null)
            {
                world.stars.current = found.stars.current;
                world.stars.total = found.stars.total;
            }
        }

        if(floor != null)
        {
            FloorInfo found = worldsData.FindFloor(id);
            if(found != null)
            {
                floor.stars.current = found.stars.current;
                floor.stars.total = found.stars.total;
            }
        }

        if(stage != null)
        {
            StageInfo found = worldsData.FindStage(id);
            if(found != null)
            {
                stage.stars.current = found.stars.current;
            }
        }
    }

	/// <summary>
	/// Returns to the unset state: id -1, type None, empty names and each object's id set to -1,
	/// then refreshes.
	/// </summary>
	public void Reset()
	{
		id = -1;
		type = PVE.MapType.None;
		if(world != null)
		{
			world.Name = string.Empty;
			world.id = id;
		}
		if(floor != null)
		{
			floor.Name = string.Empty;
			floor.id = id;
		}
		if (stage != null)
		{
			stage.Name = string.Empty;
			stage.id = id;
		}
		switch( type)
		{
		case PVE.MapType.World:
		{
			InitWorld();
			break;
		}
		case PVE.MapType.Floor:
		{
			InitFloor();
			break;
		}
		case PVE.MapType.Stage:
		{
			InitStage();
			break;
		}
		}

        RefreshQuick();
	}

	/// <summary>
	/// Empties the id generator's list and the tree together.
	/// </summary>
	public void FlushTree()
	{
		idGenerator.list.Clear();
		worldsData.ClearTree();
	}
}
