using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using IALogic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The fight: SystemFight against the arena's bot slot by slot to a KO and Phase4, the bot winning, the timeout pick,
/// each outcome's damage, a jinrai, a handicap, the bot's pattern reconizer, the fight's messages between two Photon peers,
/// the boss event's damage sent when a boss fight ends, and the dark spirit met in the arena after the drawn number of fights.</summary>
public class FightTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    static GameManager Gm => GameManager.instance;
    static string Scene => SceneManager.GetActiveScene().name;
    static FightSystem Fight => FightSystem.instance;
    static Fighter[] Fighters => FighterManager.instance.Fighters;
    static ReactPanelAnimation React => FightSystemUI.instance.reactPanelAnimation;
    /// <summary>
    /// Fight is null once SystemFight is left.
    /// </summary>
    static bool Ended => Fight == null || Fight.IsFightEnded || PopUpManager.Instance.currentPopUp is PopUpContinue;   // or a boss event's "Continue ?"

    // From the main menu through the arena's bot to SystemFight, its fighters made; setUp may change the bot's profile in Phase0.
    void ToFight(Action<FighterInfo> setUp = null)
    {
        if (Scene != "Main Menu") play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OnStartClick");
        Assert.True(Play.RunUntil(() => Scene == "Phase0" && PhotonGameNetwork.instance != null && PhotonGameNetwork.instance.FighterInfo != null));
        Play.Wait(31);
        Assert.True(Play.RunUntil(() => PhotonGameNetwork.instance.OpponentFighterInfo != null));
        setUp?.Invoke(PhotonGameNetwork.instance.OpponentFighterInfo);
        InFight();
    }

    // Waits for SystemFight and its fighters, then counts the symbol panels shown.
    static void InFight()
    {
        Assert.True(Play.RunUntil(() => Scene == "SystemFight" && FighterManager.instance?.Fighters != null));
        // With no jinrai from the bot, each slot's outcome and damage depend on the symbols only.
        BaseBot.baseInstance.jinraiChance = 0;
        // The counters are static, so each fight resets them and subscribes its own panel.
        panels = taken = 0;
        FightSystemUI.instance.symbolPanelAnimation.SymbolDisplayed += () => panels++;
    }

    static int panels, taken;   // symbol panels shown, and taken by a slot

    // What the server keeps for the player (userId 1), changed before the game reads it.
    void OnServer(Action<GameServer.Store> change)
    {
        lock (play.server.Store.Lock) change(play.server.Store);
    }

    /// <summary>
    /// The equipped weapon of the player's current spirit.
    /// </summary>
    static UserEquipment MyWeapon => Gm.userWeapons.GetFromId(Gm.userWeapons.list, Gm.userSpirits.GetFromId(Gm.playerProfil.user.spiritId).WeaponId);

    // One slot as the player plays it (the host's calls): a symbol (and a jinrai) while the symbol panel is open, then on the react
    // panel the reaction the outcome asks for (the wrong one unless right), or on a draw the drawing game's taps (none unless right).
    // Returns the slot's outcome for the player, null once the fight is over.
    static SymbolFight.FightType? Slot(string symbol, bool right = true, string jinrai = null)
    {
        bool reacting = false;
        // The previous handler is chained, and the finally puts it back even when an assert fails.
        System.Action onReact = React.onPanelShow;
        React.onPanelShow = () => { reacting = true; onReact?.Invoke(); };
        try
        {
            Assert.True(Play.RunUntil(() => Ended || panels > taken), "the symbol panel opens");
            // The wait also ends when the fight ends, so no panel may be open.
            if (Ended) return null;
            // Marks this panel taken, so the next call waits for a new one.
            taken = panels;
            if (symbol != null) Play.Call("SymbolPanelAnimation.LockSymbol", symbol);
            if (jinrai != null) Play.Call("SymbolPanelAnimation.LockJinrai", jinrai);
            Assert.True(Play.RunUntil(() => Ended || reacting), "the react panel opens");
        }
        finally { React.onPanelShow = onReact; }
        if (Ended) return null;
        Symbol.SymbolType mine = Fight.LastChoosenSymbolP1, theirs = Fight.LastChoosenSymbolP2;
        if (mine == theirs)
        {
            // 30 taps finish the drawing game. With no taps the player loses it.
            for (int i = 0; right && i < 30; i++) Play.Call("DrawGameplayManager.OnTap");
            return SymbolFight.FightType.Draw;
        }
        // GetDisadvantage gives the symbol that loses to it: scissors against the bot's paper is a
        // benefit.
        bool benefit = mine.GetDisadvantage() == theirs;
        // A benefit asks for Attack and a disadvantage for Defend. right = false flips the choice.
        Play.Call("ReactPanelAnimation.LockReact", benefit == right ? "Attack" : "Defend");
        return benefit ? SymbolFight.FightType.Benefit : SymbolFight.FightType.Disadvantage;
    }

    // A slot with a chosen outcome: the bot's tree, shown a player who played rock twice, counters rock with paper.
    static SymbolFight.FightType? Slot(SymbolFight.FightType outcome, string jinrai = null)
    {
        var played = (SharedIASymbolList)BaseBot.baseInstance.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().GetVariable("PlayerSymbols");
        // With rock played twice, the bot plays paper: scissors wins, paper draws, rock loses.
        played.Value = new IASymbolList { symbolList = { R, R } };
        SymbolFight.FightType? result = Slot(outcome == SymbolFight.FightType.Benefit ? "Scissors" : outcome == SymbolFight.FightType.Draw ? "Paper" : "Rock", jinrai: jinrai);
        Assert.Equal(P, Fight.LastChoosenSymbolP2);
        Assert.Equal(outcome, result);
        return result;
    }

    // Waits until the slot's animations are over (the next symbol panel, or the fight's end).
    static void SlotPlayed()
    {
        Assert.True(Play.RunUntil(() => panels > taken || Ended), "the slot's animations end");
    }

    /// <summary>
    /// Seeded, so every run plays the same symbols.
    /// </summary>
    static readonly System.Random random = new System.Random(1);
    static string AnySymbol => new[] { "Rock", "Paper", "Scissors" }[random.Next(3)];

    [Fact]
    public void TheFightGoesSlotBySlotToTheBotsKoThenPhase4()
    {
        play.ToMainMenu();
        // Set before the fight, which reads the weapon's stats.
        MyWeapon.statModifier.atkModifier = 5000;   // a hammer that knocks out in one blow
        ToFight();
        while (Slot(AnySymbol) != null) { }

        Assert.Equal(0, Fighters[1].LifeFighter.pCurrentLifePoints);
        Assert.True(Fighters[0].LifeFighter.pCurrentLifePoints > 0);
        Assert.True(Play.RunUntil(() => Scene == "Phase4"));
        Assert.True(FighterManager.instance.IsP1Winner && !FighterManager.instance.IsP2Winner);
    }

    [Fact]
    public void TheBotWinsWhenThePlayerReactsWrong()
    {
        ToFight(bot => bot.weapon.statModifier.atkModifier = 5000);
        while (Slot(AnySymbol, right: false) != null) { }

        Assert.Equal(0, Fighters[0].LifeFighter.pCurrentLifePoints);
        Assert.True(Play.RunUntil(() => Scene == "Phase4"));
        Assert.True(FighterManager.instance.IsP2Winner && !FighterManager.instance.IsP1Winner);
    }

    [Fact]
    public void WithNoChoiceTheTimerPicksTheMostPlayedSymbolThenTheLastOne()
    {
        // Paper is played most, so the timer picks it.
        OnServer(s => { var stats = (System.Text.Json.Nodes.JsonObject)s.Profiles[1]["stats"]; stats["Rock"] = 2; stats["Paper"] = 7; stats["Scissor"] = 3; });
        ToFight();

        Slot(null);
        Assert.Equal(P, Fight.LastChoosenSymbolP1);

        Slot(null);
        Assert.Equal(P, Fight.LastChoosenSymbolP1);   // later slots repeat the last symbol
    }

    [Fact]
    public void EachOutcomeTakesTheSlotsSavedHurtFromTheLoserOnly()
    {
        ToFight();
        var outcomes = new[] { SymbolFight.FightType.Benefit, SymbolFight.FightType.Disadvantage, SymbolFight.FightType.Draw };
        for (int slot = 0; slot < outcomes.Length; slot++)
        {
            float[] before = Fighters.Select(f => f.LifeFighter.pCurrentLifePoints).ToArray();
            Slot(outcomes[slot]);
            SlotPlayed();
            int hurtP1 = Hurt(0, slot), hurtP2 = Hurt(1, slot);
            // A draw goes to the drawing game's higher score (the bot's is drawn at random); on an even score both fighters attack.
            float drawnP1 = DrawGameplayManager.GetLocalGestureResult()?.score ?? 0, drawnP2 = DrawGameplayManager.GetRemoteGestureResult()?.score ?? 0;
            // Both fighters attacking is not covered by the checks below, so the loop stops.
            if (outcomes[slot] == SymbolFight.FightType.Draw && drawnP1 == drawnP2) break;
            // The slot's winner hits (a benefit, a won draw), the loser loses exactly the hurt saved for the slot (a defence may block it).
            Assert.True(Play.RunUntil(() => Math.Abs(before[0] - hurtP1 - Fighters[0].LifeFighter.pCurrentLifePoints) < 0.01f
                && Math.Abs(before[1] - hurtP2 - Fighters[1].LifeFighter.pCurrentLifePoints) < 0.01f), "the last hit may land as the next panel opens");
            // The player defends a lost slot, so the bot takes nothing.
            if (outcomes[slot] == SymbolFight.FightType.Disadvantage) Assert.Equal(0, hurtP2);
            else if (outcomes[slot] == SymbolFight.FightType.Benefit || drawnP1 > drawnP2) Assert.True(hurtP2 > 0 && hurtP1 == 0);
            else Assert.True(hurtP1 > 0 && hurtP2 == 0);
        }
    }

    // The damage a fighter takes for a slot: the hurt saved for it (1 stands for a blocked hit).
    static int Hurt(int fighter, int slot)
    {
        // No entry for the slot also counts as 0.
        return Fighters[fighter].LifeFighter.HurtSlotDictionary.TryGetValue(slot, out int hurt) && hurt != 1 ? hurt : 0;
    }

    [Fact]
    public void AJinraiCostsItsDokiAndItsAttackGoesOffWhenItsSymbolWins()
    {
        OnServer(s => s.Of("spirits", 1).ForEach(spirit => spirit["jinraiIdSlot1"] = 40));   // Thunder Strike in the rock slot
        ToFight();
        JinRai strike = Gm.JinraisItems.GetFromId(1);
        // Rounded like the Doki points, using the player's doki cost modifier.
        int cost = Mathf.RoundToInt(strike.dokiCost * Gm.statsManager.GetModifiedDokiCost(Player.Player1, strike.typeId));
        DokiManager doki = Fighters[0].DokiManager;

        // 10 over the cost, so after paying exactly 10 remain.
        doki.SetCurrentDoki(cost + 10);
        Slot(SymbolFight.FightType.Disadvantage, jinrai: "Rock");
        SlotPlayed();
        Assert.Equal(10, doki.DokiPoint);   // spent though its symbol lost, and no regen that slot
        Assert.Null(Fighters[0].LifeFighter.GetJinRai(0));

        doki.SetCurrentDoki(cost + 10);
        Slot(SymbolFight.FightType.Benefit, jinrai: "Rock");
        SlotPlayed();
        Assert.Equal(10, doki.DokiPoint);
        Assert.Equal(SpiritAnimation.Actions.JinRaiAtk, FightInterpretor.instance.LastDictP1[1].action);
        Assert.Same(strike, Fighters[0].LifeFighter.GetJinRai(1));
        Assert.True(Hurt(1, 1) > 0);
    }

    [Fact]
    public void APoisonJinraiHandicapsTheOpponentUntilItsTurnsAreOverOrHeCuresIt()
    {
        ToFight();
        LifeFighter me = Fighters[0].LifeFighter, bot = Fighters[1].LifeFighter;
        JinRai poison = Gm.JinraisItems.GetFromId(4);   // 5 damage a slot for 2 slots at level 1

        Slot(SymbolFight.FightType.Benefit);
        // Saving starts for slot 0 before the jinrai applies, as in the fight's own order.
        me.StartSaving(0);   // as the fight's damage works the slot out
        me.ApplyJinrai(poison, 1);
        Assert.IsType<DamagesOnTimeHandicap>(bot.damageOnTime);
        Assert.True(HandicapMgr.LaunchingHandicap);

        SlotPlayed();
        Slot(SymbolFight.FightType.Benefit);
        SlotPlayed();   // the second slot's end: the poison hurts, then its turns are over
        Assert.IsType<DamagesOnTimeNormal>(bot.damageOnTime);
        // LifeMax minus both slots' hurt minus 5 of poison, to 2 decimals.
        Assert.Equal(bot.LifeMax - Hurt(1, 0) - Hurt(1, 1) - 5, bot.pCurrentLifePoints, 2);

        Slot(SymbolFight.FightType.Benefit);
        me.StartSaving(2);
        me.ApplyJinrai(poison, 1);
        // The first check cures. Nothing is left for a second one.
        Assert.True(HandicapMgr.Instance.CheckCure(Player.Player2));   // the bot cures himself
        Assert.IsType<DamagesOnTimeNormal>(bot.damageOnTime);
        Assert.False(HandicapMgr.Instance.CheckCure(Player.Player2));
    }

    static readonly Symbol.SymbolType R = Symbol.SymbolType.Rock, P = Symbol.SymbolType.Paper, S = Symbol.SymbolType.Scissors;

    // The bot tree's task on a history of the player's symbols: what it sets to play, None when it fails.
    static Symbol.SymbolType Counter(params Symbol.SymbolType[] history)
    {
        var toPlay = new SharedIASymbol();
        // Patterns of up to 3 throws.
        var reconizer = new SymbolPatternReconizer { symbolToPlay = toPlay, patternMaxSize = 3, playerSymbolList = new SharedIASymbolList { Value = new IASymbolList() } };
        reconizer.playerSymbolList.Value.symbolList.AddRange(history);
        reconizer.OnStart();
        return reconizer.OnUpdate() == TaskStatus.Success ? toPlay.Value.symbol : Symbol.SymbolType.None;
    }

    [Fact]
    public void ThePatternReconizerCountersWhatFollowedTheLastThrowsBefore()
    {
        Assert.Equal(Symbol.SymbolType.None, Counter(R, P, S));   // no throw seen twice
        Assert.Equal(S, Counter(R, P, S, S, R, P, S, R));          // "S R" came before, followed by P: scissors beat it
        Assert.Equal(P, Counter(S, R, S, P, S));                   // after "S" came P and R: paper beats one and draws the other
    }

    [Fact]
    public void TwoPlayersExchangeTheirSymbolAndFightOverPhotonAndAckThem()
    {
        ToFight();
        Slot("Rock");
        // The wait lets the slot's fights arrive and its animations start.
        Play.Wait(2.5f);   // the slot's fights are in and its animations started
        UnityEngine.Object.Destroy(BaseBot.baseInstance.gameObject);   // no bot: the opponent is a second player on the network
        Play.Wait(0.1f);
        PhotonGameNetwork me = PhotonGameNetwork.instance;
        // Cleared while the second game's component is added, then set back, so the fight keeps
        // using the first.
        PhotonGameNetwork.instance = null;
        var go = new GameObject("Player2's game");
        go.AddComponent<PhotonView>();
        PhotonGameNetwork other = go.AddComponent<PhotonGameNetwork>();
        PhotonGameNetwork.instance = me;

        other.SendSymbol(Symbol.SymbolType.Paper, Symbol.SymbolType.None);
        // The message counts once it is acked, within 5 s.
        Assert.True(Play.RunUntil(() => other.sentMessage.Single().Acked, 5));
        Assert.Equal(Symbol.SymbolType.Paper, Fight.LastChoosenSymbolP2);
        Assert.Contains(other.sentMessage[0].id, me.receivedMessage);
        // Same message id as before.
        other.networkRPC.RPC("ReceiveSymbol", PhotonTargets.Others, new byte[] { (byte)Symbol.SymbolType.Paper, 0 }, other.sentMessage[0].id);   // resent: its ack was lost
        Play.Wait(0.1f);
        // A resent id is recognised and not applied again.
        Assert.Single(me.receivedMessage);   // applied once

        Gm.statsManager._modifierStats[0].atkModifier = 33;
        me.SendSymbolFightAndStats(Fight.CurrentSlot);
        Assert.True(Play.RunUntil(() => me.sentMessage.Single().Acked, 5));
        // Both games share one statsManager here, so what P1 sent lands in slot 1.
        Assert.Equal(33, Gm.statsManager._modifierStats[1].atkModifier);   // my stats came back as the opponent's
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
        Assert.True(Play.RunUntil(() => PhotonGameNetwork.instance?.OpponentFighterInfo != null));
        PhotonGameNetwork.instance.OpponentFighterInfo.weapon.statModifier.atkModifier = 5000;   // the boss knocks the player out in one blow
        InFight();
        LifeFighter boss = Fighters[1].LifeFighter;
        while (boss.pCurrentLifePoints == boss.LifeMax) Slot(SymbolFight.FightType.Benefit);
        while (Slot("Rock", false) != null) { }

        int damage = Mathf.RoundToInt(boss.LifeMax - boss.pCurrentLifePoints);
        GameServer.Store store = play.server.Store;
        Play.Call("PopUpContinue.CanceledExchange");   // declines "Continue ?"
        // The server keeps the damage under user 1 and takes it off the boss's 100000 life.
        Assert.True(Play.RunUntil(() => { lock (store.Lock) return Scene == "Phase4" && store.BossDamage.GetValueOrDefault(1) == damage; }));
        lock (store.Lock) Assert.Equal(100000 - damage, GameServer.Store.ToInt(store.BossEvent["currentLife"]));

        Play.Call("FightOptions.GoToMainMenu");
        Assert.True(Play.RunUntil(() => Scene == "Main Menu"));
        OpenBossEvent();
        BossEventManager panel = UnityEngine.Object.FindObjectOfType<BossEventManager>();
        Assert.True(Play.RunUntil(() => panel.inflictedDamage.text == damage.ToSpaceString()));
        Assert.Equal(damage.ToSpaceString(), panel.totalDamage.text);
        Assert.Equal("1", panel.rank.text);
        // Integer division: 1500 damage gives 98500 / 1000 = 98%.
        Assert.Equal((100000 - damage) / 1000 + "%", panel.healthPercent.text);
    }

    // From the main menu or Phase4, a fight in the arena won with one blow, to Phase4; true when the dark spirit's canvas showed in Phase0.
    static bool ArenaFightWon()
    {
        // From Phase4 the game goes back to the main menu first.
        if (Scene == "Phase4") Play.Call("FightOptions.GoToMainMenu");
        Assert.True(Play.RunUntil(() => Scene == "Main Menu"));
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OnStartClick");
        Assert.True(Play.RunUntil(() => Scene == "Phase0" && PhotonGameNetwork.instance?.FighterInfo != null));
        Play.Wait(1);   // the search starts
        bool darkSpirit = Phase0Manager.instance.darkSpiritCanvasGO.activeSelf;
        InFight();
        while (!Ended) { Slot(SymbolFight.FightType.Benefit); SlotPlayed(); }
        Assert.True(Play.RunUntil(() => Scene == "Phase4"));
        Play.Wait(1);   // Phase4's objects start
        return darkSpirit;
    }

    [Fact]
    public void AfterTheDrawnNumberOfArenaFightsTheDarkSpiritComesAndAWonFightMarksItDefeated()
    {
        play.ToMainMenu();
        Assert.InRange(PlayerPrefs.GetInt("IAEventFight"), 3, 6);   // drawn at start between BotMeetRndMinFight and BotMeetRndMaxFight
        // The next fight brings the count to 0 without the dark spirit. The fight after that meets
        // it.
        PlayerPrefs.SetInt("IAEventFight", 1);   // the last arena fight before the dark spirit
        MyWeapon.statModifier.atkModifier = 5000;

        Assert.False(ArenaFightWon());
        Assert.Equal(0, PlayerPrefs.GetInt("IAEventFight"));

        Assert.True(ArenaFightWon());
        Assert.Equal("Dark Kitsune", Player2Mgr.instance.player2.user.userName);
        Assert.Equal(1, PlayerPrefs.GetInt("DarkKitsune"));
        // The count is drawn again after the dark spirit's fight.
        Assert.InRange(PlayerPrefs.GetInt("IAEventFight"), 3, 6);   // drawn again
    }

    [Fact]
    public void AWonFightAgainstTheLastBossMarksItDefeatedAndEndsTheEvent()
    {
        play.ToMainMenu();
        // The first display rule becomes the only boss, so winning against it is winning against
        // the last boss.
        Gm.iaBossDisplayRules.list[0].iaType = IADisplayRule.IAType.Boss;   // the dark kitsune as the only boss
        PlayerPrefs.SetInt("IAEventFight", 0);
        MyWeapon.statModifier.atkModifier = 5000;

        Assert.True(ArenaFightWon());
        Assert.Equal(1, PlayerPrefs.GetInt("DarkKitsune"));
        // Beating the last boss turns the event off.
        Assert.Equal(0, PlayerPrefs.GetInt("IAEventEnable"));
    }
}
