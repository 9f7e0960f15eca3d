using System;
using System.Collections.Generic;
using GameServer;
using IALogic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The boss event's damage sent when a boss fight ends; the dark spirit met in the arena after the drawn number of fights.</summary>
public class BossEventTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    static GameManager Gm => GameManager.instance;
    static string Scene => SceneManager.GetActiveScene().name;
    static FighterInfo Opponent => PhotonGameNetwork.instance != null ? PhotonGameNetwork.instance.OpponentFighterInfo : null;
    static bool Ended => FightSystem.instance == null || FightSystem.instance.IsFightEnded || PopUpManager.Instance.currentPopUp is PopUpContinue;

    T Server<T>(Func<Store, T> read)
    {
        lock (play.server.Store.Lock) return read(play.server.Store);
    }

    static int panels, taken;   // symbol panels shown, and taken by a slot

    // Waits for SystemFight and its fighters, then counts the symbol panels shown.
    static void ToFight()
    {
        Assert.True(Play.RunUntil(() => Scene == "SystemFight" && FighterManager.instance?.Fighters != null));
        panels = taken = 0;
        FightSystemUI.instance.symbolPanelAnimation.SymbolDisplayed += () => panels++;
    }

    // One slot won (Scissors) or lost (Rock), reacting Attack: the bot, shown a player who played rock twice, counters with paper.
    // False once the fight is over.
    static bool Slot(string symbol)
    {
        var played = (SharedIASymbolList)BaseBot.baseInstance.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().GetVariable("PlayerSymbols");
        played.Value = new IASymbolList { symbolList = { Symbol.SymbolType.Rock, Symbol.SymbolType.Rock } };
        ReactPanelAnimation react = FightSystemUI.instance.reactPanelAnimation;
        bool reacting = false;
        Action onReact = react.onPanelShow;
        react.onPanelShow = () => { reacting = true; onReact?.Invoke(); };
        try
        {
            Assert.True(Play.RunUntil(() => Ended || panels > taken));
            if (Ended) return false;
            taken = panels;
            Play.Call("SymbolPanelAnimation.LockSymbol", symbol);
            Assert.True(Play.RunUntil(() => Ended || reacting));
        }
        finally { react.onPanelShow = onReact; }
        if (Ended) return false;
        Play.Call("ReactPanelAnimation.LockReact", "Attack");
        return true;
    }

    static void OpenBossEvent()
    {
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.CloseArena");
        Play.Call("PhasePre0Manager.OpenBossEvent");
    }

    [Fact]
    public void ABossFightsDamageReachesTheServerAndThePanelWhenThePlayerGivesUp()
    {
        play.ToMainMenu();
        OpenBossEvent();
        Play.Call("PhasePre0Manager.OpenEvent");
        Play.Call("PhasePre0Manager.OnStartClick");
        Assert.True(Play.RunUntil(() => Opponent != null));
        Opponent.weapon.statModifier.atkModifier = 5000;   // the boss knocks the player out in one blow
        ToFight();
        LifeFighter boss = FighterManager.instance.Fighters[1].LifeFighter;
        while (boss.pCurrentLifePoints == boss.LifeMax) Slot("Scissors");
        while (Slot("Rock")) { }

        int damage = Mathf.RoundToInt(boss.LifeMax - boss.pCurrentLifePoints);
        Play.Call("PopUpContinue.CanceledExchange");   // declines "Continue ?"
        Assert.True(Play.RunUntil(() => Scene == "Phase4" && Server(s => s.BossDamage.GetValueOrDefault(1)) == damage));
        Assert.Equal(100000 - damage, Server(s => Store.I(s.BossEvent["currentLife"])));

        Play.Call("FightOptions.GoToMainMenu");
        Assert.True(Play.RunUntil(() => Scene == "Main Menu"));
        OpenBossEvent();
        BossEventManager panel = UnityEngine.Object.FindObjectOfType<BossEventManager>();
        Assert.True(Play.RunUntil(() => panel.inflictedDamage.text == damage.ToSpaceString()));
        Assert.Equal(damage.ToSpaceString(), panel.totalDamage.text);
        Assert.Equal("1", panel.rank.text);
        Assert.Equal((100000 - damage) / 1000 + "%", panel.healthPercent.text);
    }

    // From the main menu or Phase4, a fight in the arena won with one blow, to Phase4; true when the dark spirit's canvas showed in Phase0.
    static bool ArenaFightWon()
    {
        if (Scene == "Phase4") Play.Call("FightOptions.GoToMainMenu");
        Assert.True(Play.RunUntil(() => Scene == "Main Menu"));
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OnStartClick");
        Assert.True(Play.RunUntil(() => Scene == "Phase0" && PhotonGameNetwork.instance?.FighterInfo != null));
        Play.Wait(1);   // the search starts
        bool darkSpirit = Phase0Manager.instance.darkSpiritCanvasGO.activeSelf;
        ToFight();
        while (Slot("Scissors")) { }
        Assert.True(Play.RunUntil(() => Scene == "Phase4"));
        Play.Wait(1);   // Phase4's objects start
        return darkSpirit;
    }

    [Fact]
    public void AfterTheDrawnNumberOfArenaFightsTheDarkSpiritComesAndAWonFightMarksItDefeated()
    {
        play.ToMainMenu();
        Assert.InRange(PlayerPrefs.GetInt("IAEventFight"), 3, 6);   // drawn at start between BotMeetRndMinFight and BotMeetRndMaxFight
        PlayerPrefs.SetInt("IAEventFight", 1);   // the last arena fight before the dark spirit
        Gm.userWeapons.GetFromId(Gm.userWeapons.list, Gm.userSpirits.GetFromId(Gm.playerProfil.user.spiritId).WeaponId).statModifier.atkModifier = 5000;

        Assert.False(ArenaFightWon());
        Assert.Equal(0, PlayerPrefs.GetInt("IAEventFight"));

        Assert.True(ArenaFightWon());
        Assert.Equal("Dark Kitsune", Player2Mgr.instance.player2.user.userName);
        Assert.Equal(1, PlayerPrefs.GetInt("DarkKitsune"));
        Assert.InRange(PlayerPrefs.GetInt("IAEventFight"), 3, 6);   // drawn again
    }
}
