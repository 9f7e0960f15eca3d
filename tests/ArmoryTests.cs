/*
 * Drives the game's armory through Play, clicking inventory items and calling UI handlers by name,
 * then checks both the client objects and the in-process server's Store, which it only reads under
 * Store.Lock. OpenArmory must run first, because Click, Equip and Forge search the
 * EquipmentSelectorManager found in the scene. Client requests reach the Store asynchronously, so
 * every server check goes through Server, which retries its predicate until it holds or
 * Play.RunUntil returns false. The last test checks ForgeCalculator's cost curve on its own
 * instance, without the game running.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>The armory: equipping the spirit, moving a linked hammer, the smith's timed forge, recycling and inventory space.</summary>
public class ArmoryTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new ArmoryTests for each test, so each test gets its own Play and Store, and
    /// Dispose tears them down afterwards.
    /// </summary>
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    /// <summary>
    /// Finds user 1's item of that kind with that id and returns a deep clone, so the caller can
    /// read it after the lock is released while the server keeps writing. It returns null when the
    /// item is gone, which the tests use to check that a piece of material was consumed or
    /// recycled.
    /// </summary>
    JsonObject Stored(string kind, int id) { lock (play.server.Store.Lock) return (JsonObject)play.server.Store.Of(kind, 1).FirstOrDefault(i => Store.ToInt(i["id"]) == id)?.DeepClone(); }
    int Profile(string field) { lock (play.server.Store.Lock) return Store.ToInt(play.server.Store.Profiles[1][field]); }
    JsonObject StoredSlot1() { lock (play.server.Store.Lock) return (JsonObject)play.server.Store.Smiths[1]["forgeSlot1"].DeepClone(); }
    /// <summary>
    /// Every predicate runs under the Store's lock, so a check never sees a half-applied server
    /// write. It is retried until true, because the game's requests land on the server some frames
    /// after the click.
    /// </summary>
    bool Server(Func<bool> done) => Play.RunUntil(() => { lock (play.server.Store.Lock) return done(); });
    /// <summary>
    /// FindObjectOfType runs on every use, so this always reflects the armory currently in the
    /// scene.
    /// </summary>
    static EquipmentSelectorManager Armory => UnityEngine.Object.FindObjectOfType<EquipmentSelectorManager>();
    /// <summary>
    /// The as cast gives null when no popup is shown or the current one is of another type.
    /// </summary>
    static T Shown<T>() where T : PopUp => PopUpManager.Instance.currentPopUp as T;

    void OpenArmory()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Armory");
        // The wait gives the armory time to build its spirit and equipment lists before the
        // helpers search them.
        Play.Wait(0.5f);
    }

    /// A click on the inventory item holding that equipment.
    static void Click(int userEquipmentId)
    {
        // First throws if no listed item holds that id.
        Armory.equipmentList.First(i => i.userEquipment.id == userEquipmentId).OnItemClick();
        Play.Wait(0.1f);
    }

    /// <summary>
    /// The steps must run in this order: select the item, enter equip mode, pick the spirit's slot
    /// as the target, then confirm the PopupUnequip popup. The final wait lets the request and the
    /// list refresh finish.
    /// </summary>
    static void Equip(int userEquipmentId, EquipmentSelectorEquipmentItem spiritSlot)
    {
        Click(userEquipmentId);
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnEquipClick");
        spiritSlot.OnItemClick();
        Play.Call("PopupUnequip.OnValidClick");
        Play.Wait(0.5f);
    }

    /// Forges the first equipment with the others as material.
    static void Forge(int userEquipmentId, params int[] material)
    {
        // The item to forge is chosen before the forge panel opens, and each material is added by
        // clicking it in the inventory. Nothing waits here, so callers poll for the slot to turn
        // Busy.
        Click(userEquipmentId);
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnForgeClick");
        foreach (int id in material) Click(id);
        Play.Call("EquipmentSelectorEquipmentForge.OnForgeClick");
    }

    [Fact]
    public void EquipsAHammerAndAShieldOfASetOnTheSpiritThenUnequipsTheHammer()
    {
        OpenArmory();
        EquipmentSelectorSpiritListItem spirit = Armory.spiritList[0];

        Equip(10, spirit.EquipedHammer);
        // The inventory must show shields before item 20 can be clicked.
        Play.Call("EquipmentSelectorManager.OnShieldClick");
        Equip(20, spirit.EquipedShield);
        Assert.True(Server(() => Store.ToInt(Stored("spirits", 1)["weaponId"]) == 10 && Store.ToInt(Stored("spirits", 1)["shieldId"]) == 20));

        spirit.EquipedShield.OnItemClick();
        // Clicking an equipped piece shows its set, counted over the pieces worn: 2 of 2 here,
        // with the set bonus line below it.
        Assert.Equal("Iron Set(2/2)", Armory.spiritEquipmentDisplayer.setNameTxt.text);
        Assert.Equal("+1 Max Health", Armory.spiritEquipmentDisplayer.effectDescriptionTxt.text);

        spirit.EquipedHammer.OnItemClick();
        // OnEquipClick on a worn piece takes it off. The server then stores weaponId 0, the slot
        // shows a default item, and the hammer returns to the list.
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnEquipClick");
        Assert.True(Server(() => Store.ToInt(Stored("spirits", 1)["weaponId"]) == 0));
        Play.Wait(0.5f);
        Assert.True(spirit.EquipedHammer.userEquipment.isDefault);
        Assert.Contains(Armory.equipmentList, i => i.userEquipment.id == 10);
    }

    [Fact]
    public void MovingALinkedHammerToAnotherSpiritPaysItsUnlinkGemsOnTheServer()
    {
        // A second spirit record (id 6, spiritId 2) for user 1, so spiritList has an index 1 to
        // move the hammer to.
        lock (play.server.Store.Lock)
            play.server.Store.Items["spirits"].Add(new JsonObject { ["id"] = 6, ["userId"] = 1, ["spiritId"] = 2, ["spiritSkinId"] = 3, ["weaponId"] = 0, ["shieldId"] = 0, ["jinraiIdSlot1"] = 0, ["jinraiIdSlot2"] = 0, ["jinraiIdSlot3"] = 0 });
        OpenArmory();
        Equip(17, Armory.spiritList[0].EquipedHammer);
        int first = Armory.spiritList[0].userSpirit.spiritId;
        Assert.True(Server(() => Store.ToInt(Stored("weapons", 17)["linkedSpirit"]) == first));   // the link is kept on the server
        Armory.spiritList[0].EquipedHammer.OnItemClick();
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnEquipClick");   // off the spirit, still linked to it
        Play.Wait(0.5f);
        Equip(17, Armory.spiritList[1].EquipedHammer);   // the linked popup: 5 gems (Common)
        // Gems go from 50 to 45 for the 5-gem unlink. The link follows the new spirit's spiritId
        // 2, not its record id 6.
        Assert.True(Server(() => Profile("gems") == 45 && Store.ToInt(Stored("spirits", 6)["weaponId"]) == 17 && Store.ToInt(Stored("weapons", 17)["linkedSpirit"]) == 2));
    }

    [Fact]
    public void AForgeTakesItsScrapsFromTheMaterialRunsItsTimerAndIsRetrievedAtItsEnd()
    {
        OpenArmory();
        Click(11);
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnForgeClick");
        // Without material the forge cannot start.
        Assert.False(Armory.equipmentForge.forgeButton.interactable);
        Click(12);
        Play.Wait(1.2f);
        // The wait lets the xp text settle after material 12 is added.
        Assert.Equal("10 / 10", Armory.equipmentForge.xpValueText.text);   // ForgeCalculator: Useless, never forged
        // Taken before the click, so the end time can be checked as start + lock hours × 3600,
        // with up to 2 seconds for the request.
        DateTime start = BKTimerManager.GetDate();
        Play.Call("EquipmentSelectorEquipmentForge.OnForgeClick");

        Smith smith = GameManager.instance.smith;
        Assert.True(Play.RunUntil(() => smith.forgeSlot1.slotState == ForgeSlot.State.Busy));
        Assert.InRange((smith.forgeSlot1.endForging - start).TotalSeconds - smith.smithStats.GetLockTime(Rarity.Useless, 0) * 3600, 0, 2);
        // Material 12 is consumed, the smith gains its 10 xp, and item 11 is flagged as forging.
        Assert.True(Server(() => Stored("weapons", 12) == null && Store.ToInt(play.server.Store.Smiths[1]["xp"]) == 10 && (bool)Stored("weapons", 11)["forging"]));

        Play.Wait(30);
        Play.Call("EquipmentSmithSlot.Retrieve");
        Assert.IsType<PopUpUseRessources>(Shown<PopUp>());   // not yet: gems to retrieve sooner
        Play.Call("PopUpUseRessources.Hide");
        // The lock time falls between the two waits, 30 and 37 seconds: the first Retrieve is too
        // early, the second is not.
        Play.Wait(7);
        Play.Call("EquipmentSmithSlot.Retrieve");
        Assert.Equal(TranslationManager.GetTranslationStatic("EquipmentWellForged", "Smith"), Shown<PopUpInfo>().message.text);
        // A finished forge sets forgedCount to 1 and the attack modifier to 5, clears forging and
        // frees slot 1.
        Assert.True(Server(() => Store.ToInt(Stored("weapons", 11)["forgedCount"]) == 1 && Store.ToInt(Stored("weapons", 11)["modifier"]["atkModifier"]) == 5
            && !(bool)Stored("weapons", 11)["forging"] && Store.ToInt(StoredSlot1()["slotState"]) == (int)ForgeSlot.State.Available));
    }

    [Fact]
    public void WithItsOnlySlotBusyTheSmithRefusesAndAnEarlyRetrieveCostsAGemPerHourLeft()
    {
        OpenArmory();
        Forge(11, 12);
        Assert.True(Play.RunUntil(() => GameManager.instance.smith.forgeSlot1.slotState == ForgeSlot.State.Busy));
        Play.Call("EquipmentSelectorManager.OnWeaponClick", "true");
        Forge(13, 14);
        Assert.True(Play.RunUntil(() => Shown<PopUpInfo>()?.message.text == TranslationManager.GetTranslationStatic("ForgeSlotNotAvailable", "Armory")));
        // The refusal leaves item 13 unflagged, and its material 14 stays on the server.
        Assert.False(GameManager.instance.userWeapons.GetFromId(13).forging);
        Assert.NotNull(Stored("weapons", 14));
        Play.Call("PopUpInfo.Hide");
        Play.Call("EquipmentSelectorEquipmentForge.Close");

        // Opens the smith panel so its slot can be retrieved early.
        Play.Call("EquipmentSelectorManager.OnForgeClick");
        Play.Wait(0.5f);
        Play.Call("EquipmentSmithSlot.Retrieve");
        Assert.Equal("1", Shown<PopUpUseRessources>().ressourcesTxt.text);   // 36 s left: one started hour
        Play.Call("PopUpUseRessources.Exchange");
        string forged = TranslationManager.GetTranslationStatic("EquipmentWellForged", "Smith");
        Assert.True(Play.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PopUpInfo>().Any(p => p.message.text == forged)));
        // 50 - 1 = 49 gems after paying for the early finish.
        Assert.True(Server(() => Profile("gems") == 49 && Store.ToInt(Stored("weapons", 11)["forgedCount"]) == 1
            && Store.ToInt(StoredSlot1()["slotState"]) == (int)ForgeSlot.State.Available));
    }

    [Fact]
    public void RecycledItemsGiveTheirScrapsThroughTheirPopUpAndInDestroyMode()
    {
        OpenArmory();
        Click(18);
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnRecycleClick");
        Play.Call("PopupEquipmentManage.OnRecycleClick");
        Play.Call("PopupEquipmentManage.OnConfirmRecycleClick");
        // Recycling 18 adds 20 to a seed of 100, giving 120.
        Assert.True(Server(() => Stored("weapons", 18) == null && Profile("forgeScrap") == 120));   // Common: 20

        Play.Call("EquipmentSelectorManager.SetDestroyMode");
        Click(16);
        Click(17);
        // Destroy mode sums the selected items' scraps: 30 for 16 and 17, so forgeScrap then goes
        // from 120 to 150.
        Assert.Equal("x30", Armory.scrapCount.text);
        Play.Call("EquipmentSelectorManager.DestroySelected");
        Assert.True(Server(() => Stored("weapons", 16) == null && Stored("weapons", 17) == null && Profile("forgeScrap") == 150));
        // The client's profile is updated to the same total.
        Assert.Equal(150, GameManager.instance.playerProfil.user.forgeScrap);
    }

    [Fact]
    public void InventorySpaceIsBoughtWithTenGemsAndRefusedWithoutThem()
    {
        OpenArmory();
        Play.Call("EquipmentSelectorManager.BuyInventorySpace");
        Play.Call("PopUpUseRessources.Exchange");
        // 50 - 10 = 40 gems, and the weapon inventory grows to 25.
        Assert.True(Server(() => Profile("gems") == 40 && Profile("inventoryWeapons") == 25));
        // 9 items held against the new capacity of 25.
        Assert.True(Play.RunUntil(() => Armory.freeSpace.text == "9 / 25"));
        Play.Call("PopUpInfo.Hide");

        GameManager.instance.playerProfil.user.gems = 5;
        // Client and server are both set to 5, so neither side can pay the 10.
        lock (play.server.Store.Lock) play.server.Store.Profiles[1]["gems"] = 5;
        Play.Call("EquipmentSelectorManager.BuyInventorySpace");
        Assert.False(Shown<PopUpUseRessources>().confirmButton.interactable);
        // Exchange is called even though its button is disabled; the asserts below show that
        // nothing changes on the server.
        Play.Call("PopUpUseRessources.Exchange");
        Play.Wait(1);
        Assert.Equal(25, Profile("inventoryWeapons"));
        Assert.Equal(5, Profile("gems"));
    }

    [Fact]
    public void TheSmithAtLevelOneRefusesToForgeACommonItem()
    {
        OpenArmory();
        Click(17);
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnForgeClick");
        // The message is the translation with %level% filled in as 4.
        Assert.Equal(TranslationManager.GetTranslationStatic("MaxRarityForgeable", "Smith").Replace("%level%", "4"), Shown<PopUpInfo>().message.text);
        // The forge panel never opens.
        Assert.False(Armory.equipmentForge.gameObject.activeSelf);
    }

    [Fact]
    public void TheForgeCostGrowsByItsRarityPercentEachForge()
    {
        var cost = ScriptableObject.CreateInstance<ForgeCalculator>();
        cost.baseCosts = new[] { 10, 20, 40, 80, 160 };
        cost.increaseIteratorCosts = new float[] { 20, 20, 25, 25, 30 };
        // Useless at 0 forges costs its base, 10. Each forge multiplies the cost by 1 + the
        // rarity's percent / 100.
        Assert.Equal(10f, cost.Evaluate(Rarity.Useless, 0));
        Assert.Equal(28.8f, cost.Evaluate(Rarity.Common, 2), 3);       // 20 · 1.2²
        // Legendary is index 4: 160 × 1.3¹⁰, compared to one decimal.
        Assert.Equal(160f * MathF.Pow(1.3f, 10), cost.Evaluate(Rarity.Legendary, 10), 1);
        cost.increaseIteratorCosts = new float[] { 20 };
        Assert.Equal(0f, cost.Evaluate(Rarity.Common, 1));              // a curve missing its rarities costs nothing
    }
}
