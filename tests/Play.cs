using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;

/// <summary>
/// A game started as the program starts it: the host's scene table, the stand-in server in-process, PlayerPrefs in a fresh folder.
/// </summary>
public class Play : IDisposable
{
    /// <summary>
    /// Each Play has its own server. Its Url is read from the running server rather than fixed.
    /// </summary>
    public readonly GameServer.RunningServer server = GameServer.Program.Start(0);

    public Play()
    {
        // A new folder per Play, so PlayerPrefs from an earlier test never carry over. It is set
        // before Engine.Reset.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("game").FullName);
        Engine.Reset();
        // The trailing slash is trimmed because callers join paths with "/".
        GamePlayer.Server = server.Url.TrimEnd('/');
        GamePlayer.RegisterScenes();
    }

    public void Dispose()
    {
        Engine.Reset();
        server.Dispose();
    }

    /// Loads the first scene with the account a first run would have stored.
    public void Start(string email = "player@example.com", string password = "secret")
    {
        // The splash logs in with these stored credentials.
        PlayerPrefs.SetString("email", email);
        PlayerPrefs.SetString("pwd", password);
        Engine.LoadScene("SplashScreen");
    }

    /// Starts and waits for the main menu.
    public void ToMainMenu(string email = "player@example.com", string password = "secret")
    {
        Start(email, password);
        // Throws, so a test that never reaches the menu fails here with a clear reason.
        if (!RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main Menu" && MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.MainMenu))
            throw new TimeoutException("the main menu did not open");
    }

    /// Runs frames until done() or the time is up (the server answers in real time).
    public static bool RunUntil(Func<bool> done, double seconds = 60)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            // done() is checked first, so a condition met right at the deadline still counts. The
            // short sleep leaves time to the server threads.
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Frame();
            System.Threading.Thread.Sleep(2);
        }
        return true;
    }

    /// Game time passing (timers, energy), a frame at a time.
    public static void Wait(float seconds)
    {
        // Advances engine time, not wall-clock time. Server answers are not awaited here.
        Engine.Run(seconds);
    }

    /// What a scene-wired button does (the host's `call`).
    public static string Call(string target, params string[] args)
    {
        string result = GamePlayer.Call(target, args);
        // One frame so the call's effects are processed before the caller checks them.
        Engine.Frame();
        return result;
    }
}
