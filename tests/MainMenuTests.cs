/*
 * Tests the main menu by calling UI handlers through Play.Call and then reading the scene objects
 * or the server Store. Restart resets the engine while keeping the same server and saved
 * preferences, so tests can check what survives a new start. IsIn polls the MenusNavigator state
 * with a limit of 5.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

/// <summary>The main menu: navigation and back, the exit question, resources, avatar commit, settings kept, Facebook link, creator buttons.</summary>
public class MainMenuTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    /// <summary>
    /// This returns the first active object of type T, or null when there is none.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    static bool IsIn(MenuHolder.Menus menu) => Play.RunUntil(() => MenusNavigator.GetCurrentStateStatic() == menu, 5);

    // What starting the program again does: a new process on the same server and PlayerPrefs file.
    void Restart()
    {
        // Engine state is reset and scenes registered again before ToMainMenu, while the server
        // and the saved preferences stay as the test left them.
        Engine.Reset();
        GamePlayer.RegisterScenes();
        play.ToMainMenu();
    }

    static void PressBackKey()
    {
        // The key is held for exactly one Engine.Frame, so the back action is seen once.
        Input.SetKey(KeyCode.Escape, true);
        Engine.Frame();
        Input.SetKey(KeyCode.Escape, false);
    }

    [Fact]
    public void EachMenuOpensAndTheBackActionReturnsToTheMainMenu()
    {
        play.ToMainMenu();
        MenuHolder main = Find<MainMenuHolder>();

        foreach (string menu in new[] { "Armory", "Shop", "Room", "Arena", "GamblingMachine" })
        {
            MenuHolder.Menus state = Enum.Parse<MenuHolder.Menus>(menu);
            Play.Call("MenusNavigator.ChangeState", menu);
            Assert.True(IsIn(state), menu + " opens");
            // Among all MenuHolder objects, the one whose menuName matches the state is taken.
            MenuHolder holder = UnityEngine.Object.FindObjectsOfType<MenuHolder>().First(h => h.menuName == state);
            Assert.True(holder.holderObject.activeSelf && !main.holderObject.activeSelf);

            Play.Call("MenusNavigator.ChangeToPreviousState");
            Assert.True(IsIn(MenuHolder.Menus.MainMenu), "back from " + menu);
            Assert.True(main.holderObject.activeSelf && !holder.holderObject.activeSelf);
        }
    }

    [Fact]
    public void BackFromTheMainMenuAsksBeforeQuittingButNotFromAnotherMenu()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Shop");
        Assert.True(IsIn(MenuHolder.Menus.Shop));
        PressBackKey();
        // Back inside another menu must not raise any popup.
        Assert.Null(PopUpManager.Instance.currentPopUp);

        Play.Call("MenusNavigator.ChangeToPreviousState");
        Play.Call("MenusNavigator.ChangeToPreviousState");
        Assert.True(IsIn(MenuHolder.Menus.MainMenu));
        PressBackKey();
        // IsType checks the popup's type and returns it cast, so its message can be read.
        PopUpYesNo question = Assert.IsType<PopUpYesNo>(PopUpManager.Instance.currentPopUp);
        Assert.Equal(TranslationManager.GetTranslationStatic("ExitMessage", "PopUpExit"), question.message.text);

        question.OnClicked(true);
        // The quit shows up as the Engine.QuitRequested flag after Yes is answered.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheResourcesShowWhatTheProfileHolds()
    {
        play.ToMainMenu();
        // The test first waits for the energy text to fill; the gems and medals are then read,
        // with medals grouped as "1 000".
        Assert.True(Play.RunUntil(() => RessourcesMgr.instance.energy.text.text == "5 / 5", 5));

        Assert.Equal("50", RessourcesMgr.instance.gems.text.text);
        Assert.Equal("1 000", RessourcesMgr.instance.medals.text.text);
        Assert.Equal("5 / 5", Find<EnergyDisplayer>().energyTxt.text);
    }

    [Fact]
    public void TheChosenAvatarIsCommittedAndKeptAcrossAStart()
    {
        play.ToMainMenu();
        Play.Call("PlayerInfoBarMgr.OnAvatarClick");
        Play.Call("ScrollableItem#1.OnClick");   // the second winnable avatar: Bear, id 3
        Play.Call("PopUpScrollable.Validate");
        // The choice counts as committed only once the server profile holds avatarId 3.
        Assert.True(Play.RunUntil(() => { lock (play.server.Store.Lock) return (int)play.server.Store.Profiles[1]["avatarId"] == 3; }, 5));

        Restart();
        Assert.Equal(3, GameManager.instance.playerProfil.user.avatarId);
    }

    [Fact]
    public void TheSettingsAreKeptAcrossAStart()
    {
        play.ToMainMenu();
        Play.Call("PopUpSettings.OnMusicVolumeChange", "0.3");
        Play.Call("PopUpSettings.OnNotifToggle", "false");

        Restart();
        PopUpSettings settings = Find<PopUpSettings>();
        Assert.Equal(0.3f, settings.musicSlider.value, 3);
        Assert.False(settings.notifToggle.isOn);
        Assert.True(SoundManager.instance.mixer.GetFloat("MusicVolume", out float db));
        // The expected mixer value is (1 - curve(0.3)) * -80; a curve value of 1 gives 0 dB and a
        // value of 0 gives -80 dB.
        Assert.Equal((1f - settings.dbCurve.curve.Evaluate(0.3f)) * -80f, db, 3);
    }

    [Fact]
    public void TheSocialPopUpLinksFacebookToTheProfileAndUnlinksIt()
    {
        play.ToMainMenu();
        PopUpSocialNetwork social = Find<PopUpSocialNetwork>();
        // The fbId is read under the Store lock, because the server writes it from its own thread.
        string StoredFbId() { lock (play.server.Store.Lock) return (string)play.server.Store.Profiles[1]["fbId"]; }

        Play.Call("PopUpSocialNetwork.OnFaceboookClick");
        Assert.True(Play.RunUntil(() => StoredFbId() == Facebook.Unity.FB.LocalUserId && social.facebookState.text == "Active", 5));
        Assert.Equal("Unlink", social.facebookBtnTxt.text);

        // The same button toggles the link, so a second click unlinks the account.
        Play.Call("PopUpSocialNetwork.OnFaceboookClick");
        Assert.True(Play.RunUntil(() => StoredFbId() == "" && social.facebookState.text == "NotActive", 5));
        Assert.Equal("Link", social.facebookBtnTxt.text);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OnlyACreatorSeesTheDesignerAndStoreButtons(bool creator)
    {
        lock (play.server.Store.Lock) play.server.Store.Profiles[1]["creator"] = creator;
        play.ToMainMenu();
        // The short wait gives the menu time to set the buttons from the profile before they are
        // read.
        Play.Wait(0.1f);

        MainMenuMgr menu = Find<MainMenuMgr>();
        Assert.Equal(creator, menu.designerBtn.activeSelf);
        Assert.Equal(creator, menu.storeButton.activeSelf);
    }
}
