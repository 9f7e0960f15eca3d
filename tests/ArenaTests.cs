/*
 * Plays the arena from the main menu through matchmaking to the fight, and also checks the
 * bot-picking code on its own. OpenArena opens the menu's Arena state, and StartToPhase0 presses
 * start and waits in Phase0 for the player's fighter profile. The fight tests call them in that
 * order and then wait on the scene, the opponent or the server. The server's copies of energy and
 * spirits are read under the store's lock through Server. The last two tests only reach the main
 * menu, then call the bot profile generator and the display rules directly.
 */
using System;
using System.Linq;
using BKComparison;
using GameServer;
using IALogic;
using RuleTool;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The Arena: jinrais linked to the symbols, energy, matchmaking in Phase0 and its bot, the boss event, the bot's profile and the rules that pick it.</summary>
public class ArenaTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own session, ended by
    /// Dispose.
    /// </summary>
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    static GameManager Gm => GameManager.instance;
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Null while no network object exists, so waiting predicates can ask for the opponent before
    /// Phase0 has set one up.
    /// </summary>
    static FighterInfo Opponent => PhotonGameNetwork.instance != null ? PhotonGameNetwork.instance.OpponentFighterInfo : null;

    T Server<T>(Func<Store, T> read)
    {
        lock (play.server.Store.Lock) return read(play.server.Store);
    }

    /// <summary>
    /// The player's energy (profile 1) as the server holds it.
    /// </summary>
    int ServerEnergy => Server(s => Store.ToInt(s.Profiles[1]["energy"]));

    void OpenArena()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Arena");
        // Waits for the Arena state, bounded by 5.
        Assert.True(Play.RunUntil(() => MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Arena, 5));
    }

    // Start: waits in Phase0 for the player's own fighter profile.
    static void StartToPhase0()
    {
        Play.Call("PhasePre0Manager.OnStartClick");
        // Reaching Phase0 is not enough; the wait goes on until the player's FighterInfo exists.
        Assert.True(Play.RunUntil(() => Scene == "Phase0" && PhotonGameNetwork.instance != null && PhotonGameNetwork.instance.FighterInfo != null));
    }

    [Fact]
    public void LinkedJinraisAndOneEnergyGoToPhase0WhereABotComesAfterTheTimeoutThenTheFight()
    {
        OpenArena();
        for (int slot = 0; slot < 3; slot++)   // rock, paper, scissors: the first jinrai of the attack, defense, magic tabs
        {
            // Each slot index is passed as text: it opens that slot's selector, picks the matching
            // tab and its first jinrai, then closes the selector with "true".
            Play.Call("PhasePre0Manager.OpenJinraisSelector", slot.ToString());
            Play.Call("PhasePre0JinraisSelection.OnTypeChange", slot.ToString());
            Play.Call("PhasePre0JinraiLiteInfo.OnClick");
            Play.Call("PhasePre0Manager.CloseJinraisSelector", "true");
        }
        // The three choices reach the server as the spirit's slot ids 40, 41 and 42.
        Assert.True(Play.RunUntil(() => Server(s => s.Of("spirits", 1).Any(x => Store.ToInt(x["jinraiIdSlot1"]) == 40 && Store.ToInt(x["jinraiIdSlot2"]) == 41 && Store.ToInt(x["jinraiIdSlot3"]) == 42))));

        StartToPhase0();
        // Entering Phase0 spends one energy: 5 becomes 4, first on the client and then on the
        // server.
        Assert.Equal(4, EnergyMgr.instance.GetEnergyAmount());
        Assert.True(Play.RunUntil(() => ServerEnergy == 4));
        FighterInfo me = PhotonGameNetwork.instance.FighterInfo;
        // The fighter profile lists the chosen jinrais by the ids 1, 2 and 3.
        Assert.Equal(new[] { 1, 2, 3 }, new[] { me.jinrai1, me.jinrai2, me.jinrai3 }.Select(j => j.jinRaiId));

        // No opponent comes within 28 of game time, so the search's timeout is longer than that;
        // the bot arrives only after it.
        Play.Wait(28);
        Assert.Null(Opponent);   // no one came
        Assert.True(Play.RunUntil(() => Opponent != null));
        Assert.Equal(GameMode.Mode.Arena, GameMode.FightMode);
        // The arena bot comes from display rule 1, has user id -1 and a level from 1 to 3.
        Assert.Same(Gm.iaDisplayRules.GetFromId(1), BaseBot.baseInstance.Rule);
        Assert.Equal(-1, Opponent.user.userId);
        Assert.InRange(Opponent.user.level.Level, 1, 3);

        Assert.True(Play.RunUntil(() => Scene == "SystemFight"));
        Assert.Equal(1, PhotonGameNetwork.instance.FighterInfo.user.userId);
        // The same FighterInfo object found in Phase0 becomes player 2 in the fight.
        Assert.Same(Opponent, Player2Mgr.instance.player2);
    }

    [Fact]
    public void CancellingTheSearchGivesTheEnergyBackAndReopensTheArena()
    {
        OpenArena();
        StartToPhase0();
        // Waits for the spent energy to be stored before cancelling, so the refund is measured
        // from 4.
        Assert.True(Play.RunUntil(() => ServerEnergy == 4));

        Play.Call("Phase0Manager.ReturnArena");

        // Cancelling refunds the energy to 5 and returns to the menu's Arena state.
        Assert.True(Play.RunUntil(() => Scene == "Main Menu" && MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Arena && ServerEnergy == 5));
        Assert.Equal(5, EnergyMgr.instance.GetEnergyAmount());
        // Both matchmaking objects are destroyed on leaving Phase0.
        Assert.Null(ConnectionManager.instance);
        Assert.Null(BaseBot.baseInstance);
    }

    [Fact]
    public void StartingWithoutEnergyShowsTheEnergyPopUpAndNoFight()
    {
        OpenArena();
        // Spends all five, leaving none for the start.
        EnergyMgr.instance.SpendEnergy(5);

        Play.Call("PhasePre0Manager.OnStartClick");
        Play.Wait(2);

        // The energy pop-up opens, the scene stays Main Menu and the amount stays 0, so nothing
        // was spent or refunded.
        Assert.IsType<PopUpEnergy>(PopUpManager.Instance.currentPopUp);
        Assert.Equal("Main Menu", Scene);
        Assert.Equal(0, EnergyMgr.instance.GetEnergyAmount());
    }

    [Fact]
    public void TheBossEventsFightMeetsTheEventsBotAtOnce()
    {
        OpenArena();
        Play.Call("PhasePre0Manager.CloseArena");
        Play.Call("PhasePre0Manager.OpenBossEvent");
        // The boss event's health text reads 100% once its data is shown.
        Assert.True(Play.RunUntil(() => UnityEngine.Object.FindObjectOfType<BossEventManager>().healthPercent.text == "100%"));

        Play.Call("PhasePre0Manager.OpenEvent");
        StartToPhase0();
        // The boss comes at once, within a bound of 5, unlike the arena bot that waits for the
        // timeout.
        Assert.True(Play.RunUntil(() => Opponent != null, 5));

        Assert.Equal(GameMode.Mode.BossEvent, GameMode.FightMode);
        Assert.Equal("Dark Kitsune", Opponent.user.userName);
        Assert.Equal(10, Opponent.user.level.Level);
        // The bot carries the boss event's rule 1 on a BossEventRuleComponent.
        Assert.Equal(1, BaseBot.baseInstance.GetComponent<BossEventRuleComponent>().rule.id);
        Assert.True(Play.RunUntil(() => Scene == "SystemFight"));
    }

    [Fact]
    public void TheArenaOpenedAfterTheBossEventSearchesAPlayerNotTheBoss()
    {
        OpenArena();
        Play.Call("PhasePre0Manager.CloseArena");
        Play.Call("PhasePre0Manager.OpenBossEvent");
        Play.Call("PhasePre0Manager.OpenEvent");
        Play.Call("PhasePre0Manager.CloseArena");
        // Closing the event and reopening the arena must set the fight mode back to Arena.
        Play.Call("PhasePre0Manager.OpenArena");
        StartToPhase0();
        Play.Wait(5);   // game time: the boss would have come at once, a bot only after the search's timeout
        Assert.Null(Opponent);
        Assert.Equal(GameMode.Mode.Arena, GameMode.FightMode);
    }

    [Fact]
    public void AnOpponentWhoLeavesBeforeBeingReadyLeavesThePlayerUnready()
    {
        OpenArena();
        StartToPhase0();
        Phase0Manager.instance.OnOpponentFinded();   // a player is found...
        Play.Wait(1);
        ConnectionManager.instance.OnPeersDisconnected(new[] { "p2" });   // ...and leaves during the ready countdown
        Play.Wait(3);
        // After the disconnect the search goes on and ends with the bot.
        Assert.True(Play.RunUntil(() => Opponent != null));   // the bot that comes next
        Assert.False(Phase0Manager.instance.versus.activeSelf);   // the player has yet to be ready
        Assert.True(Play.RunUntil(() => Scene == "SystemFight"));
    }

    [Fact]
    public void TheBotsProfileFollowsThePlayersLevelAndLeavesThePlayersJinraisAlone()
    {
        play.ToMainMenu();
        UserSpirit spirit = Gm.userSpirits.list[0];
        FighterInfo player = new FighterInfo(Gm.playerProfil.user, spirit, 40, 41, 42,
            Gm.userWeapons.GetCurrent(EquipmentType.Weapon, spirit), Gm.userShields.GetCurrent(EquipmentType.Shield, spirit));
        // The arena bot's profile template, id 1 in the BTProfils asset.
        BTProfil arenaBot = Resources.Load<BTProfils>("BTProfils").GetFromId(1);

        // At level 20 every generated bot must have a level from 17 to 22 and a rank from 0 to 9.
        Gm.playerProfil.user.level = new PlayerLevelMgr(20);
        // Thirty tries because the profile is random; every one must fall within the ranges.
        for (int i = 0; i < 30; i++)
        {
            FighterInfo bot = IABaseProfil.GenerateBaseProfil(player, arenaBot.GetProfil());
            Assert.InRange(bot.user.level.Level, 17, 22);
            Assert.InRange(bot.user.stats.Rank, 0, 9);
            Assert.NotNull(Gm.spirits.GetFromId(bot.userSpirit.spiritId));
            Assert.True(bot.weapon != null && bot.shield != null);
        }

        // From level 50: the player's level, and an invocation among the player's jinrais at level 6.
        Gm.playerProfil.user.level = new PlayerLevelMgr(50);
        FighterInfo strong = IABaseProfil.GenerateBaseProfil(player, arenaBot.GetProfil());
        Assert.Equal(50, strong.user.level.Level);
        Assert.Equal(6, strong.jinrai1.level);
        Assert.Contains(strong.jinrai1.jinRaiId, new[] { 1, 2, 3 });
        // Giving the bot's invocation level 6 leaves every codex jinrai at level 1, so generating
        // the bot does not raise the shared codex's levels.
        Assert.All(Gm.JinraisCodex.list, j => Assert.Equal(1, j.level));
    }

    /// <summary>
    /// Builds a rule with an id, an importance and at most one display and one closure condition.
    /// </summary>
    static IADisplayRule Rule(int id, int importance, ConditionInspector display = null, ConditionInspector closure = null)
    {
        var rule = new IADisplayRule { id = id, importanceLvl = importance };
        if (display != null) rule.displayRuleList.Add(display);
        if (closure != null) rule.closureRuleList.Add(closure);
        return rule;
    }

    [Fact]
    public void DisplayRulesPickTheMostImportantShownAndNotClosedBot()
    {
        play.ToMainMenu();
        IADisplayRules rules = Gm.iaDisplayRules;
        // Rule 2, importance 2, is shown only from player level 5.
        rules.list.Add(Rule(2, 2, display: new ConditionInspector { valueType = "PlayerLevelConditionValue", comparativeKey = ComparativeKey.GE, target = 5 }));
        // Rule 3 is closed once the DarkKitsune pref is 1 or more, which the lines below set.
        rules.list.Add(Rule(3, 1, closure: new ConditionInspector { valueType = "PlayerPrefIntConditionValue", valueParameter = "DarkKitsune", comparativeKey = ComparativeKey.GE, target = 1 }));
        // Rule 4 has no condition.
        rules.list.Add(Rule(4, 1));
        PlayerPrefs.SetInt("DarkKitsune", 1);

        // At the starting level rule 2 is not yet shown and rule 3 is closed, so rule 4 is picked.
        Assert.Equal(4, rules.GetIAProfil().id);
        Assert.True(rules.GetFromId(3).closed);

        Gm.playerProfil.user.level = new PlayerLevelMgr(5);
        // At level 5 rule 2 is shown, and its higher importance wins over rule 4.
        Assert.Equal(2, rules.GetIAProfil().id);
    }
}
