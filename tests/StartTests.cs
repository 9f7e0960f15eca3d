/*
 * Checks the start sequence against the in-process server. A correct login reaches the main menu
 * and starts the heartbeat. A wrong password stops on the splash with the translated error. A
 * route the game does not know still reports back to the caller. The assembly-wide setting runs
 * test classes one at a time, because Play resets the shared engine and sets a process-wide
 * environment variable.
 */
using System;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The program's start: login, heartbeat, data sets, main menu; and the wrong-password path.</summary>
public class StartTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    [Fact]
    public void LogsInFetchesThePlayersDataAndOpensTheMainMenu()
    {
        play.ToMainMenu();

        Assert.Equal(1, RestIO.instance.userId);
        Assert.Equal(1, GameManager.instance.playerProfil.user.userId);
        // The heartbeat shows up as the server recording a ping for user 1.
        Assert.True(Play.RunUntil(() => { lock (play.server.Store.Lock) return play.server.Store.LastPing.ContainsKey(1); }), "the heartbeat reaches the server");
    }

    [Fact]
    public void AWrongPasswordShowsTheGamesErrorAndStaysOnTheSplash()
    {
        play.Start("player@example.com", "wrong");

        Assert.True(Play.RunUntil(() => PopUpManager.Instance != null && PopUpManager.Instance.currentPopUp != null));
        PopUpInfo popUp = PopUpManager.Instance.currentPopUp as PopUpInfo;
        Assert.Contains(TranslationManager.GetTranslationStatic("AuthErrorMessage", "Errors"), popUp.message.text);
        Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
        // The user id stays 0 when the login fails.
        Assert.Equal(0, RestIO.instance.userId);
    }

    [Fact]
    public void AnAnswerTheGameDoesNotKnowStillReachesTheCaller()
    {
        play.ToMainMenu();
        Exception error = null;
        RestIO.instance.Request<object>("Nothing", "Here", null, new Action<object, Exception, object>[] { (o, e, s) => error = e });   // the server answers 404
        Assert.True(Play.RunUntil(() => error != null, 10));
        // The failed request reaches the callback as an InternetException.
        Assert.IsType<InternetException>(error);
    }
}
