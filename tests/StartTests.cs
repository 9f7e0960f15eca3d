using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The program's start: the host's scene table, the game's own classes, the stand-in server in-process.</summary>
public class StartTests : IDisposable
{
    readonly GameServer.RunningServer server = GameServer.Program.Start(0);

    public StartTests()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("game").FullName);
        Engine.Reset();
        GamePlayer.Server = server.Url.TrimEnd('/');
        GamePlayer.RegisterScenes();
    }

    public void Dispose()
    {
        Engine.Reset();
        server.Dispose();
    }

    internal static bool RunUntil(Func<bool> done, double seconds = 20)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Frame();
            System.Threading.Thread.Sleep(2);
        }
        return true;
    }

    void Start(string email, string password)
    {
        PlayerPrefs.SetString("email", email);
        PlayerPrefs.SetString("pwd", password);
        Engine.LoadScene("SplashScreen");
    }

    [Fact]
    public void LogsInFetchesThePlayersDataAndOpensTheMainMenu()
    {
        Start("player@example.com", "secret");

        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu"));
        Assert.Equal(1, RestIO.instance.userId);
        Assert.Equal(1, GameManager.instance.playerProfil.user.userId);
        Assert.True(RunUntil(() => server.Store.LastPing.ContainsKey(1)), "the heartbeat reaches the server");
    }

    [Fact]
    public void AWrongPasswordShowsTheGamesErrorAndStaysOnTheSplash()
    {
        Start("player@example.com", "wrong");

        Assert.True(RunUntil(() => PopUpManager.Instance != null && PopUpManager.Instance.currentPopUp != null));
        PopUpInfo popUp = PopUpManager.Instance.currentPopUp as PopUpInfo;
        Assert.Contains(TranslationManager.GetTranslationStatic("AuthErrorMessage", "Errors"), popUp.message.text);
        Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(0, RestIO.instance.userId);
    }
}
