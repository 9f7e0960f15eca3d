/*
 * Starts the game as a creator or as a plain player, drives the designer's widgets, then checks
 * the edits on GameManager's data sets and, after leaving for the Loading scene, on a fresh
 * Spirits set restored by SaveManager. The PVE tests build map objects from prefabs carrying
 * MapSetting and save the world, then the floor, then the stage, since each child is attached to
 * an already saved parent by id. They read the resulting stars from the spirit unlock steps'
 * WorldsTree.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

/// <summary>The creator tools: the in-game designer behind the creator gate, the PVE map's stars.</summary>
public class CreatorTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    // The designer's button of a data-set item, clicked.
    static void Open(string item)
    {
        UnityEngine.Object.FindObjectsOfType<DesignerButton>().First(b => b.name == item).OnClick();
        // One frame lets the clicked set's widgets appear before Widget searches for them.
        Engine.Frame();
    }

    /// <summary>
    /// First throws if no widget of that type shows that field name.
    /// </summary>
    static T Widget<T>(string field) where T : DesignerItem => UnityEngine.Object.FindObjectsOfType<T>().First(w => w.itemName.text == field);

    [Theory]
    [InlineData("creator@example.com", true)]
    [InlineData("player@example.com", false)]
    public void OnlyACreatorCanOpenTheDesigner(string email, bool creator)
    {
        play.ToMainMenu(email);
        // Play.Call reports whether an active DesignerButton existed; only the creator's login has
        // one, and only clicking it brings up a DesignerInt.
        Assert.Equal(creator ? "called DesignerButton.OnClick" : "no active DesignerButton", Play.Call("DesignerButton.OnClick"));
        Assert.Equal(creator, UnityEngine.Object.FindObjectOfType<DesignerInt>() != null);
    }

    [Fact]
    public void DesignerEditsOfEachFieldKindReachTheDataSetsAndAreSavedOnLeaving()
    {
        play.ToMainMenu("creator@example.com");
        Open("Kitsune");
        DesignerInt rock = Widget<DesignerInt>("rockRes");
        rock.intInput.text = "25";
        // ValidValue commits the typed text to the data set.
        rock.ValidValue();
        DesignerBool available = Widget<DesignerBool>("isAvailable");
        available.toggle.isOn = false;
        available.ValidValue();
        Widget<DesignerEnumeration>("rarity").OnValidEnumChoice("Fantastic");
        Open("FightSystemGameSetting");
        DesignerFloat actionTime = Widget<DesignerFloat>("actionTime");
        actionTime.floatInput.text = "4.5";
        actionTime.ValidValue();

        Spirit kitsune = GameManager.instance.spirits.GetFromId(1);
        Assert.Equal(25, kitsune.rockRes);
        Assert.Equal(Rarity.Fantastic, kitsune.rarity);
        // Clearing isAvailable removes Kitsune from the included spirits.
        Assert.DoesNotContain(kitsune, GameManager.instance.spirits.GetIncludedSpirits());
        Assert.Equal(4.5f, (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue("actionTime"));

        // Leaving the scene is what saves the designer's edits.
        Engine.LoadScene("Loading");
        Play.Wait(0.2f);
        Spirits saved = ScriptableObject.CreateInstance<Spirits>();
        // The new set is given the same name as the game's set before SaveManager restores into
        // it.
        saved.name = GameManager.instance.spirits.name;
        SaveManager.Instance.Restore(saved);
        Play.Wait(0.1f);
        Assert.Equal(25, saved.GetFromId(1).rockRes);
    }

    // A map object of the PVE editor, as its editor saves it.
    static MapSetting Map(PVE.MapType type, int id)
    {
        GameObject prefab = Engine.CreatePrefab(type.ToString());
        prefab.AddComponent<MapSetting>();
        MapSetting map = UnityEngine.Object.Instantiate(prefab).GetComponent<MapSetting>();
        map.type = type;
        map.id = id;
        // OnTypeChange runs only after type and id are set.
        map.OnTypeChange();
        return map;
    }

    // World 10 "Lava" and its floor 11 "Crater", saved; the world's setting.
    static MapSetting SaveWorldAndFloor()
    {
        MapSetting world = Map(PVE.MapType.World, 10);
        world.world = new WorldInfo { name = "Lava" };
        world.Save();
        MapSetting floor = Map(PVE.MapType.Floor, 11);
        floor.floor = new FloorInfo { name = "Crater" };
        floor.SetParent(10);
        floor.Save();
        return world;
    }

    static void SaveStage(int id, int floorId)
    {
        MapSetting stage = Map(PVE.MapType.Stage, id);
        stage.stage = new StageInfo { name = "Boss", iaId = 1, stars = new PVE.StarsStatus { total = 3, current = 2 } };
        // A stage cannot be saved until it has a parent floor.
        Assert.False(stage.CanSave());
        stage.SetParent(floorId);
        Assert.True(stage.CanSave());
        stage.Save();
    }

    [Fact]
    public void AWorldBuiltInThePveMapCountsItsStagesStarsForSpiritUnlocks()
    {
        play.ToMainMenu();
        MapSetting world = SaveWorldAndFloor();
        SaveStage(12, 11);

        WorldsTree tree = GameManager.instance.spiritUnlockSteps.pveMap;
        // The saved world works on the very tree that the unlock steps read.
        Assert.Same(tree, world.worldsData);
        Assert.Equal((3, 2), (tree.FindWorld(10).stars.total, tree.FindWorld(10).stars.current));
        Assert.Equal(2, tree.GetAcquiredStars());
        SpiritUnlockSteps steps = GameManager.instance.spiritUnlockSteps;
        // With 2 stars acquired, a step needing 2 is met and one needing 3 is not.
        steps.list[0].minCountStars = 2;
        Assert.Contains(steps.GetConditionsDisplay(0), c => c.conditionString == "Required Stars : 2" && c.isAchieved);
        Assert.True(steps.CheckCurrentStep(0));
        steps.list[0].minCountStars = 3;
        Assert.False(steps.CheckCurrentStep(0));
    }

    [Fact]
    public void AStageMovedToAnotherFloorTakesItsStarsAlong()
    {
        play.ToMainMenu();
        WorldsTree tree = GameManager.instance.spiritUnlockSteps.pveMap;
        // Stage 3 is given 3 stars while it still sits in world 1; saving it under floor 11 moves
        // them, leaving world 1 at 0 and world 10 at 3.
        tree.FindStage(3).stars.current = 3;
        SaveWorldAndFloor();

        SaveStage(3, 11);

        Assert.Equal(0, tree.FindWorld(1).stars.current);
        Assert.Equal(3, tree.FindWorld(10).stars.current);
        Assert.Equal(3, tree.GetAcquiredStars());
    }
}
