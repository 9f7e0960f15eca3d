/*
 * Drives the shop, the daily reward and energy through the running game against the in-process
 * server, and checks both the client's values and user 1's stored profile. Each test gets a fresh
 * Play, so the profile starts from the server's seed; the tests' numbers assume 50 gems and 5
 * energy. OpenShop and Click act on live scene objects. Stored and StoredCount read the server's
 * store under its lock because the server writes it while frames run, so most server checks poll
 * with RunUntil instead of reading once.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The shop (gems, real money, ads), the chest it sells, the daily reward and the energy.</summary>
public class ShopTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    /// <summary>
    /// Reads one field of profile 1 as an int; the lock keeps the read from racing the server's
    /// handlers.
    /// </summary>
    int Stored(string field) { lock (play.server.Store.Lock) return Store.ToInt(play.server.Store.Profiles[1][field]); }
    int StoredCount(string kind) { lock (play.server.Store.Lock) return play.server.Store.Of(kind, 1).Count; }
    static UserNetwork User => GameManager.instance.playerProfil.user;
    /// <summary>
    /// Runs game time with a frame step of 1, so a span such as 3601 seconds takes fewer frames.
    /// The finally block puts the old step back even when the wait throws.
    /// </summary>
    static void Pass(float seconds) { float step = Engine.FrameStep; Engine.FrameStep = 1; try { Play.Wait(seconds); } finally { Engine.FrameStep = step; } }
    static T Shown<T>() where T : PopUp => PopUpManager.Instance.currentPopUp as T;

    /// <summary>
    /// Each call goes through the full start, from login to the main menu, then switches the menu
    /// state and tab the way the scene's buttons would.
    /// </summary>
    void OpenShop(string tab)
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Shop");
        Play.Call("ShopManager.OnTabClick", tab);
    }

    static void Click(string item, int count = 0)
    {
        // A count of 0 matches any item with that name; otherwise only the pack with that count
        // matches, such as 100 gems. First throws when nothing matches, which fails the test.
        UnityEngine.Object.FindObjectsOfType<ShopProductListItem>().First(i => i.shopItem.name == item && (count == 0 || i.shopItem.count == count)).OnClick();
        Engine.Frame();
    }

    /// <summary>
    /// From 50 gems the Weapon Chest leaves 20. The client's count is checked as soon as the
    /// information popup shows, but the server's is polled because it may lag. The chest shown
    /// after that popup closes must hold a weapon, and the store must gain one weapon.
    /// </summary>
    [Fact]
    public void AGemPurchaseTakesTheGemsAndTheChestDrawIsKept()
    {
        int weapons = StoredCount("weapons");
        OpenShop("Skins");
        Click("Weapon Chest");
        Play.Call("PopUpShopConfirmPurchase.OnConfirmClick");

        Assert.True(Play.RunUntil(() => Shown<PopUpInfo>()?.name == "Information"));
        Assert.Equal(20, User.gems);
        Assert.True(Play.RunUntil(() => Stored("gems") == 20));
        Play.Call("PopUpInfo.Hide");
        Assert.True(Play.RunUntil(() => Shown<PopUpChest>() != null));
        Assert.Equal(Chest.ChestItemTypes.Weapon, Shown<PopUpChest>().content.type);
        Assert.True(Play.RunUntil(() => StoredCount("weapons") == weapons + 1));
    }

    [Fact]
    public void WithoutEnoughGemsNothingIsBought()
    {
        // This is set before ToMainMenu, so the login loads 10 gems into the client.
        lock (play.server.Store.Lock) play.server.Store.Profiles[1]["gems"] = 10;
        OpenShop("Skins");
        Click("Weapon Chest");
        var confirm = Shown<PopUpShopConfirmPurchase>();
        Assert.False(confirm.confirmButton.interactable);
        Play.Call("PopUpShopConfirmPurchase.OnConfirmClick");
        // A condition that is never true just runs one second of frames, which gives any request
        // time to go out; the result is ignored.
        Play.RunUntil(() => false, 1);
        Assert.Same(confirm, Shown<PopUpShopConfirmPurchase>());
        Assert.Equal(10, Stored("gems"));
    }

    [Fact]
    public void MissingBattlePointsPaidWithGemsBuyTheChest()
    {
        OpenShop("Skins");
        Click("Wooden Chest");
        Play.Call("PopUpShopConfirmPurchase.OnConfirmClick");
        Assert.True(Play.RunUntil(() => Shown<PopUpUseRessources>() != null));
        Play.Call("PopUpUseRessources.Exchange");

        // Exchange pays for the missing battle points with gems: 50 gems become 45, and battle
        // points drop to 0.
        Assert.True(Play.RunUntil(() => Stored("gems") == 45 && Stored("battlePoint") == 0));
        // Hides each information popup that comes up until the chest popup appears.
        Assert.True(Play.RunUntil(() => { if (Shown<PopUpInfo>() != null) Play.Call("PopUpInfo.Hide"); return Shown<PopUpChest>() != null; }));
    }

    [Fact]
    public void AnUnpaidStorePurchaseGivesNothingAPaidOneGivesTheGems()
    {
        OpenShop("Gems");
        Click("Gems", 100);
        Play.Call("PopUpShopConfirmPurchase.OnConfirmClick");
        // Without approval the store purchase never completes, so after a second of frames both
        // sides still hold 50.
        Play.RunUntil(() => false, 1);
        Assert.Equal(50, User.gems);
        Assert.Equal(50, Stored("gems"));

        Shown<PopUpShopConfirmPurchase>().OnCancelClick();
        // Only the next purchase is approved; the 100-gem pack then takes the server from 50 to
        // 150.
        StandardPurchasingModule.TestApproveNextPurchase = true;
        Click("Gems", 100);
        Play.Call("PopUpShopConfirmPurchase.OnConfirmClick");
        Assert.True(Play.RunUntil(() => Stored("gems") == 150));
    }

    [Fact]
    public void ARewardedAdGivesTheMultiplierInGemsAndStartsTheCooldown()
    {
        OpenShop("Gems");
        int multiplier = P4AdTimer.Multiplicator;
        Click("Gem");
        Assert.True(Play.RunUntil(() => Stored("gems") == 50 + multiplier));
        // Each ad raises the multiplier by one, up to 4. The cooldown starts near an hour: 3590 to
        // 3600 seconds remain, which allows for frames already run.
        Assert.Equal(Math.Min(multiplier + 1, 4), P4AdTimer.Multiplicator);
        Assert.InRange(P4AdTimer.GetRemainingTime(), 3590, 3600);

        // Passing 3601 seconds ends the cooldown, and the multiplier returns to 1.
        Pass(3601);
        Assert.Equal(1, P4AdTimer.Multiplicator);
    }

    [Fact]
    public void TheDailyRewardArrivesAsAMailOnceADayAndTheNextDayIsTheNextStep()
    {
        play.ToMainMenu();
        // The first login of the day delivers a mail that carries 500 money.
        Assert.True(Play.RunUntil(() => GameManager.instance.inGameMessages.list.Any(m => m.attachment != null && m.attachment.type == EmailsS.AttachmentType.Money && m.attachment.count == 500)));
        int mails = StoredCount("emails");
        // A second claim on the same day must not add a mail.
        GameManager.instance.dailyRewards.GetReward();
        Play.RunUntil(() => false, 1);
        Assert.Equal(mails, StoredCount("emails"));

        // Moving the stored claim date back to yesterday makes the next login a new day;
        // ToMainMenu then runs the start again in the same game.
        lock (play.server.Store.Lock) play.server.Store.Daily[1]["day"] = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
        play.ToMainMenu();
        // The new day moves the reward to step 1 and stores exactly one more mail.
        Assert.Equal(1, GameManager.instance.dailyRewards.CurrentStep);
        Assert.True(Play.RunUntil(() => StoredCount("emails") == mails + 1));
    }

    [Fact]
    public void EnergySpentToZeroStopsTheFightAndComesBackWithTime()
    {
        play.ToMainMenu();
        EnergyMgr.instance.SpendEnergy(5);
        Assert.True(Play.RunUntil(() => Stored("energy") == 0));
        bool? spent = null;
        EnergyMgr.instance.SpendEnergy(1, ok => spent = ok);
        // With 0 energy the callback reports false at once, before any frame runs.
        Assert.False(spent);

        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OnStartClick");
        Assert.NotNull(Shown<PopUpEnergy>());

        // One recovery period plus a second gives back exactly one energy, first on the client and
        // then in the store.
        Pass(EnergyMgr.instance.RecoverTime + 1);
        Assert.Equal(1, EnergyMgr.instance.GetEnergyAmount());
        Assert.True(Play.RunUntil(() => Stored("energy") == 1));
    }
}
