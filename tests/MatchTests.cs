using System;
using System.Diagnostics;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The quick match through the server: the player here and a friend in a second host process start together,
/// meet each other in Phase0 instead of a bot, and their fight begins.</summary>
public class MatchTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    [Fact]
    public void TwoPlayersWhoStartTogetherMeetInPhase0AndFight()
    {
        // Standard input scripts the second host. Standard output is redirected too.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        // The host built beside the tests, run with the tests' runtime (its SignalR client's parts come with ASP.NET Core's here).
        foreach (string arg in new[] { "exec", "--runtimeconfig", "Game.Tests.runtimeconfig.json", "--depsfile", "Game.Tests.deps.json", "Host.dll",
            "--server", play.server.Url.TrimEnd('/'), "--email", "friend@example.com", "--password", "secret" })
            start.ArgumentList.Add(arg);
        // A separate persistent data folder keeps the friend's PlayerPrefs apart from this game's.
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Directory.CreateTempSubdirectory("friend").FullName;
        using Process friend = Process.Start(start);
        try
        {
            // Output is read asynchronously so a full pipe cannot stall the friend's process.
            friend.BeginOutputReadLine();
            // The friend waits 5 seconds and then starts a match. The 90 seconds match this side's
            // wait before it quits.
            friend.StandardInput.Write("wait 5\ncall MenusNavigator.ChangeState Arena\ncall PhasePre0Manager.OnStartClick\nwait 90\nquit\n");
            play.ToMainMenu();
            Play.Call("MenusNavigator.ChangeState", "Arena");
            Play.Call("PhasePre0Manager.OnStartClick");

            // Frames at the clock's pace, so that the search waits for the friend as long as the game's own bot timeout says.
            Assert.True(Play.RunUntil(() => { System.Threading.Thread.Sleep(30); return Player2Mgr.instance?.playerInfo.playerName.text == "Friend"; }, 90));
            Assert.False(Phase0Manager.instance.IsIA);
            Assert.True(Play.RunUntil(() => SceneManager.GetActiveScene().name == "SystemFight" && Player2Mgr.instance.player2.user.userId == 2));

            // The friend drops out of the fight: the popup waits for the reconnection delay.
            friend.Kill(true);
            // Waits until the room has recorded when the friend dropped.
            Assert.True(Play.RunUntil(() => { System.Threading.Thread.Sleep(30); return ConnectionManager.instance.roomData.LastDeconectionTime > 0; }, 30));
            // Half the delay in: the popup must not be there yet. After a full delay more, 1.5
            // delays have passed and it must be.
            Play.Wait(ConnectionManager.instance.maxDisconnectionDelay / 2);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PopUpInfo>(), p => p.name == "PlayerDisconnected");
            Play.Wait(ConnectionManager.instance.maxDisconnectionDelay);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<PopUpInfo>(), p => p.name == "PlayerDisconnected");
        }
        finally
        {
            // Also stops the friend if an assertion failed before the kill above.
            friend.Kill(true);
        }
    }
}
