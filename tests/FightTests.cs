using System;
using System.IO;
using System.Linq;
using IALogic;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The fight: SystemFight against a bot to a KO, Phase4, the timeout pick, the bot winning, the Photon messages.</summary>
public class FightTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    static string Scene => SceneManager.GetActiveScene().name;

    // From the main menu through the arena's bot to SystemFight.
    void ToFight()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OnStartClick");
        Assert.True(Play.RunUntil(() => Scene == "Phase0" && PhotonGameNetwork.instance != null && PhotonGameNetwork.instance.FighterInfo != null));
        Play.Wait(31);
        Assert.True(Play.RunUntil(() => Scene == "SystemFight"));
    }

    [Fact]
    public void Scratch()
    {
        var log = new StreamWriter("/tmp/h10-log.txt") { AutoFlush = true };
        var old = Console.Out;
        Console.SetOut(log);
        try
        {
            ToFight();
            for (int i = 0; i < 60 && Scene == "SystemFight"; i++)
            {
                Play.Wait(1);
                Console.WriteLine("---- t=" + Time.time + " " + GamePlayer.Show("SymbolPanelAnimation"));
            }
        }
        finally { Console.SetOut(old); log.Close(); }
    }
}
