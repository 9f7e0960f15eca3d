/*
 * Exercises the Tower with user 1: unlocking spirits with runes, and learning or upgrading
 * jinrais. The tests check the UI text, the client profile and the server's store. Each test opens
 * the Tower from a fresh Play, then finds list items and popups among live scene objects and
 * clicks them directly. Server reads and writes go through Server, which holds the store's lock.
 * Changing the server after login with SetOnServer lets a test make the server refuse what the
 * client believes it can afford.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The Tower: spirit list and details, unlock with runes, learning and upgrading jinrais, jinrai descriptions.</summary>
public class SpiritTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    static GameManager Gm => GameManager.instance;

    void OpenTower()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Tower");
        Assert.True(Play.RunUntil(() => MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Tower, 5));
    }

    static SpiritSelectorDetails OpenDetails(string spirit)
    {
        // Clicking a spirit's list item opens its details panel, which is then looked up in the
        // scene.
        Object.FindObjectsOfType<SpiritSelectorItemList>().First(i => i.spiritSkin != null && i.spiritSkin.Name == spirit).OnClick();
        return Object.FindObjectOfType<SpiritSelectorDetails>();
    }

    static void ConfirmUnlock(SpiritSelectorDetails details)
    {
        details.OnUnlockSpiritClick();
        // The filter on Unity's (Clone) suffix picks the instantiated popup rather than any other
        // object of that type.
        Object.FindObjectsOfType<PopUpSpiritPurchase>().First(p => p.name == "PopUpSpiritPurchase(Clone)").OnConfirmClick();
    }

    static JinraiSelectorJinraiListItem Jinrai(string name) =>
        Object.FindObjectsOfType<JinraiSelectorJinraiListItem>().First(j => j.jinraiInfo != null && j.jinraiInfo.allInfos.Name == name);

    /// <summary>
    /// Runs a read, or an assignment as in SetOnServer, under the store's lock and returns its
    /// value.
    /// </summary>
    T Server<T>(Func<Store, T> read)
    {
        lock (play.server.Store.Lock) return read(play.server.Store);
    }

    void SetOnServer(string field, JsonNode value) => Server(s => s.Profiles[1][field] = value);

    /// <summary>
    /// Gives the level of a jinrai in user 1's stored list; FirstOrDefault returns 0 when the
    /// jinrai is not learned.
    /// </summary>
    int ServerJinraiLevel(int jinraiId) => Server(s => s.Of("jinrais", 1).Where(j => Store.ToInt(j["jinraiId"]) == jinraiId).Select(j => Store.ToInt(j["jinraiLevel"])).FirstOrDefault());

    [Fact]
    public void UnlockingASpiritSpendsItsRunesAndTheServerKeepsItWithItsSkin()
    {
        OpenTower();
        SpiritSelectorDetails details = OpenDetails("Kuma");
        // The label shows 15 runes held against a cost of 10.
        Assert.Equal("15/10", details.spiritUnlockCost.text);

        ConfirmUnlock(details);

        // Kuma is spirit 2. It must be stored with skin 3, and skin 3 must also appear in the
        // skins list.
        Assert.True(Play.RunUntil(() => Server(s => s.Of("spirits", 1).Any(x => Store.ToInt(x["spiritId"]) == 2 && Store.ToInt(x["spiritSkinId"]) == 3)
            && s.Of("skins", 1).Any(x => Store.ToInt(x["spiritSkinId"]) == 3))));
        // Paying 10 of 15 leaves 5 runes on both sides. The cost label then shows only the count
        // held, and the lock icon hides.
        Assert.Equal(5, Gm.playerProfil.GetRunes(2));
        Assert.Equal(5, Server(s => Store.ToInt(s.Profiles[1]["runes"][0]["count"])));
        Assert.Equal("5", details.spiritUnlockCost.text);
        Assert.False(details.spiritLocker.gameObject.activeSelf);
    }

    [Fact]
    public void TooFewRunesOnTheServerSendThePlayerToTheGamblingMachine()
    {
        OpenTower();
        // Lowering the runes to 9 after the client loaded 15 makes the client try the unlock and
        // the server refuse it.
        SetOnServer("runes", new JsonArray(new JsonObject { ["id"] = 2, ["count"] = 9 }));

        ConfirmUnlock(OpenDetails("Kuma"));

        // The refusal leads to the gambling machine and adds no spirit anywhere. It also brings
        // the client's runes down to the server's 9.
        Assert.True(Play.RunUntil(() => MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.GamblingMachine, 5));
        Assert.Null(Gm.userSpirits.GetFromId(2));
        Assert.Equal(9, Gm.playerProfil.GetRunes(2));
        Assert.Single(Server(s => s.Of("spirits", 1)));
    }

    void OpenJinrais()
    {
        OpenTower();
        OpenDetails("Kitsune").OnJinraiClick("rock");
    }

    [Fact]
    public void LearningThenUpgradingAJinraiSpendsParchmentAndTheServerKeepsTheLevel()
    {
        OpenJinrais();

        // Learning Poison Claw, jinrai 4, stores it at level 1 and leaves 10 parchment.
        Jinrai("Poison Claw").OnBuyClick();
        ((PopUpJinraiPurchase)PopUpManager.Instance.currentPopUp).OnConfirmClick();
        Assert.True(Play.RunUntil(() => ServerJinraiLevel(4) == 1));
        Assert.Equal(10, Gm.playerProfil.JinraiParchment);

        JinraiSelectorJinraiListItem thunder = Jinrai("Thunder Strike");
        // Level 2 costs 7 parchment, so 10 becomes 3. After the upgrade the next level costs 28,
        // and the description uses level 2 values.
        Assert.Equal("x7", thunder.improveCost.text);
        thunder.OnImproveClick();
        Assert.True(Play.RunUntil(() => ServerJinraiLevel(1) == 2 && thunder.jinraiLevel.text.EndsWith(" 2/3")));
        Assert.Equal(3, Gm.playerProfil.JinraiParchment);
        Assert.Equal(3, Server(s => Store.ToInt(s.Profiles[1]["jinraiParchment"])));
        Assert.Equal("x28", thunder.improveCost.text);
        Assert.Contains("Hits for [24 - 45] damage.", thunder.jinraiDescription.text);
    }

    [Fact]
    public void UpgradingWithoutEnoughParchmentOnTheServerShowsTheGamblingPopupAndKeepsTheLevel()
    {
        OpenJinrais();
        // The server holds 5 parchment against the 7 the client thinks it can pay.
        SetOnServer("jinraiParchment", 5);

        JinraiSelectorJinraiListItem thunder = Jinrai("Thunder Strike");
        thunder.OnImproveClick();

        Assert.True(Play.RunUntil(() => PopUpManager.Instance.currentPopUp is PopUpGoToGambling));
        // The popup shows the 2 that are missing (7 - 5), and the level and parchment stay the
        // same on client and server.
        Assert.Equal("2", ((PopUpGoToGambling)PopUpManager.Instance.currentPopUp).ressourcesTxt.text);
        Assert.Equal(1, thunder.jinraiInfo.infos.level);
        Assert.Equal(1, ServerJinraiLevel(1));
        Assert.Equal(5, Server(s => Store.ToInt(s.Profiles[1]["jinraiParchment"])));
    }

    [Fact]
    public void VarStringInterpretorFillsTheJinraisValuesAtTheirLevelAndThePlayersName()
    {
        play.ToMainMenu();
        JinRais jinrais = Gm.JinraisItems;

        // Each placeholder takes the named jinrai's value at the given level. %endline% becomes
        // Environment.NewLine, and %playerName% becomes the logged-in name.
        Assert.Equal("Hits for [32 - 60]", VarStringInterpretor.Convert("Hits for %power%", jinrais.GetFromId(1), 3));
        Assert.Equal("12 for 3", VarStringInterpretor.Convert("%defMod% for %turnMod%", jinrais.GetFromId(2), 3));
        Assert.Equal("8 for 3", VarStringInterpretor.Convert("%handicapParam0Mod% for %handicapTurnMod%", jinrais.GetFromId(4), 2));
        Assert.Equal("-12 / 3", VarStringInterpretor.Convert("%oppAtkMod% / %oppTurnMod%", jinrais.GetFromId(5), 3));
        Assert.Equal("Player" + Environment.NewLine, VarStringInterpretor.Convert("%playerName%%endline%"));
    }
}
