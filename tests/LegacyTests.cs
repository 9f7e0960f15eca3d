/*
 * Runs the program through Play and checks, against scene changes, two older components: the
 * loading-scene banner, read back through reflection, and the push id that is carried into the
 * fight data.
 */
using System;
using System.Reflection;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Older classes joined where the program has a place for them: the AdMob banner of the `Loading` scene, the GCM push id.</summary>
public class LegacyTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    [Fact]
    public void TheLoadingSceneHoldsTheBannerWhichStaysEmptyOffAndroidAndGoesWithTheScene()
    {
        play.Start();
        Assert.True(Play.RunUntil(() => SceneManager.GetActiveScene().name == "Loading"));
        Assert.True(GplayManager.instance.authenticated);

        GoogleAds.instance.ShowLoadingBanner();
        GoogleAds.instance.HideLoadingBanner();
        // The private _bannerView field is read by reflection and must be null after show and hide
        // here.
        Assert.Null(typeof(GoogleAds).GetField("_bannerView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GoogleAds.instance));

        Assert.True(Play.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu"));
        // Unity's == null is true for a destroyed object, so this passes once the banner owner has
        // gone with the Loading scene.
        Assert.True(GoogleAds.instance == null);
    }

    [Fact]
    public void ThePushIdOfTheSplashOutlivesItAndGoesIntoTheFightersProfile()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OnStartClick");
        Assert.True(Play.RunUntil(() => SceneManager.GetActiveScene().name == "Phase0" && PhotonGameNetwork.instance != null && PhotonGameNetwork.instance.FighterInfo != null));

        // FighterStruct built from FighterInfo has to carry the same id as
        // GCMClient.LocalRegistrationId.
        Assert.Equal(GCMClient.LocalRegistrationId, new FighterStruct(PhotonGameNetwork.instance.FighterInfo).gcmID);
    }
}
