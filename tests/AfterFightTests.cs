/*
 * Plays the game's after-fight screens end to end and checks them against both the client objects
 * and the server's stored profiles. Each test owns a Play session, disposed after it, and reaches
 * the server only through Server, which holds the store's lock for the whole read or write.
 * ToPhase4 rigs a real arena fight against the bot to a chosen outcome and returns the opponent's
 * starting rank, which the rank checks need. The tests then start the reward sequence or another
 * Phase4 action and poll the server's copy until it catches up. The closing theory checks the
 * comparison keys apart from any game state.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using BKComparison;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>After the fight: Phase4's rewards and rank, the rank gift, revenge and talk, leaderboards, achievements and quests.</summary>
public class AfterFightTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts its own session and Dispose
    /// ends it.
    /// </summary>
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    static string Scene => SceneManager.GetActiveScene().name;
    static UserNetwork Me => GameManager.instance.playerProfil.user;
    static FightOptions P4 => FightOptions.instance;

    /// <summary>
    /// Runs the delegate under the store's lock so it never sees a profile half-written by a
    /// request in flight; SetRank goes through it for a write as well, since an assignment yields a
    /// value.
    /// </summary>
    T Server<T>(Func<Store, T> read)
    {
        lock (play.server.Store.Lock) return read(play.server.Store);
    }

    /// <summary>
    /// Deep-cloned inside the lock, so the caller can read the copy after the lock is released
    /// without it changing underneath.
    /// </summary>
    JsonObject Stored(int userId) => Server(s => (JsonObject)s.Profiles[userId].DeepClone());
    /// <summary>
    /// Reads the player's stored rank (profile 1) the way the server keeps it, through Store.Member
    /// and Store.ToInt.
    /// </summary>
    int StoredRank() => Store.ToInt(Store.Member((JsonObject)Stored(1)["stats"], "Rank"));
    /// <summary>
    /// Writes the rank straight into the server's stored stats; each test calls it before entering
    /// the menu, so the session starts from that rank.
    /// </summary>
    void SetRank(int userId, int rank) => Server(s => ((JsonObject)s.Profiles[userId]["stats"])["Rank"] = rank);

    // The arena's bot to a real fight: to win, a hammer that knocks out in one blow, a random symbol each slot and the reaction its
    // outcome asks for; with no input the bot wins. Returns the bot's rank before Phase4.
    int ToPhase4(bool won)
    {
        play.ToMainMenu();
        UserSpirit spirit = GameManager.instance.userSpirits.GetFromId(Me.spiritId);
        // The active spirit's weapon: 5000 attack ends the fight in one hit, and 0 is set for a
        // loss, where the player also gives no input.
        GameManager.instance.userWeapons.GetFromId(GameManager.instance.userWeapons.list, spirit.WeaponId).statModifier.atkModifier = won ? 5000 : 0;
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OnStartClick");
        // Waits for the fight scene and its fighters; the second argument bounds the wait.
        Assert.True(Play.RunUntil(() => Scene == "SystemFight" && FighterManager.instance?.Fighters != null, 120));
        // Read before Phase4, so the Elo check uses the opponent's rank from the fight's start.
        int opponent = Player2Mgr.instance.player2.user.stats.Rank;
        IALogic.BaseBot.baseInstance.jinraiChance = 0;
        bool symbols = false, react = false;
        // Both flags are only ever raised in a won run, so a lost run sends no symbol and no
        // reaction.
        FightSystemUI.instance.symbolPanelAnimation.SymbolDisplayed += () => symbols = won;
        Action onReact = FightSystemUI.instance.reactPanelAnimation.onPanelShow;
        // Wraps the panel's existing callback and still calls it, so the game's own handling of
        // the panel is kept.
        FightSystemUI.instance.reactPanelAnimation.onPanelShow = () => { react = won; onReact?.Invoke(); };
        Assert.True(Play.RunUntil(() =>
        {
            if (symbols) Play.Call("SymbolPanelAnimation.LockSymbol", new[] { "Rock", "Paper", "Scissors" }[UnityEngine.Random.Range(0, 3)]);   // no pattern to read
            FightSystem f = FightSystem.instance;
            if (react && f.LastChoosenSymbolP1 == f.LastChoosenSymbolP2)
                for (int i = 0; i < 30; i++) Play.Call("DrawGameplayManager.OnTap");   // a draw: the tapping game
            else if (react)
                Play.Call("ReactPanelAnimation.LockReact", f.LastChoosenSymbolP1.GetDisadvantage() == f.LastChoosenSymbolP2 ? "Attack" : "Defend");
            // Cleared after each step so one showing of a panel gets one answer; the events raise
            // them again on the next showing.
            symbols = react = false;
            // Done once Phase4 is loaded and FightOptions has set its background sprite.
            return Scene == "Phase4" && P4 != null && P4.backgroundImg.sprite != null;
        }, 120));
        // Confirms the rigging worked before any Phase4 check depends on it.
        Assert.Equal(won, FighterManager.instance.IsP1Winner);
        return opponent;
    }

    [Fact]
    public void AWinGivesXpBattlePointsAndTheRankTheCodeComputesKeptOnTheServer()
    {
        // Both ranks enter the Elo formula below; with the player at 120 and an opponent also at
        // 120 the gain is 32 / (1 + 10^0) = 16, giving 136.
        SetRank(1, 120);
        int opponent = ToPhase4(true);
        // Opponent at 520: (120 - 520) / 400 = -1, so 32 / (1 + 0.1) = 29.09, rounded to 29.
        Assert.Equal(Mathf.RoundToInt(32f / (1f + Mathf.Pow(10f, (120 - opponent) / 400f))), P4.RankP1Diff);   // Elo: 32 x (1 - expected)
        // The client's rank already holds the gain on reaching Phase4, before any reward is shown.
        Assert.Equal(120 + P4.RankP1Diff, Me.stats.Rank);
        Assert.Equal(1, Me.stats.Victory);

        Play.Call("FightOptions.StartShowReward");
        // Polls the server until the reward's battle points and the won rank are both stored.
        Assert.True(Play.RunUntil(() => Store.ToInt(Stored(1)["battlePoint"]) == 1050 && StoredRank() == 120 + P4.RankP1Diff));
        // The stored xp is compared as a double to three decimal places.
        Assert.Equal(0.2, (double)Stored(1)["level"]["xp"], 3);
        Assert.Equal(1, Store.ToInt(Store.Member((JsonObject)Stored(1)["stats"], "Victory")));
        // Gives the reward animations time to write their texts.
        Play.Wait(2);
        Assert.Equal("(+" + P4.RankP1Diff + ")", UnityEngine.Object.FindObjectOfType<RankManager>().deltaTxt.text);
        // The shown total groups thousands with a space.
        Assert.Equal("1 050", UnityEngine.Object.FindObjectOfType<RewardAnimator>().battlePointsAnim.GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ALossTakesRankAwayOnTheServerFromTheFightsStart()
    {
        SetRank(1, 120);
        ToPhase4(false);

        Assert.True(P4.RankP1Diff < 0);
        Assert.Equal(120 + P4.RankP1Diff, Me.stats.Rank);
        Assert.Equal(1, Me.stats.Defeat);
        Assert.Equal(120 + P4.RankP1Diff, StoredRank());   // FighterManager took it when the fight began

        Play.Call("FightOptions.StartShowReward");
        // A loss still pays battle points, fewer than a win's 1050.
        Assert.True(Play.RunUntil(() => Store.ToInt(Stored(1)["battlePoint"]) == 1010));
        // The reward step leaves the rank taken at the fight's start as it is, so the loss is not
        // taken twice.
        Assert.Equal(120 + P4.RankP1Diff, StoredRank());
    }

    [Fact]
    public void CrossingIntoALevelRankOpensItsGiftChestOnce()
    {
        // Just below Silver I; the win's gain carries the rank across, as the next check shows.
        SetRank(1, 298);
        ToPhase4(true);
        Assert.Equal("Silver I", GameManager.instance.rankSkins.GetRankSkin(Me.stats.Rank).name);

        Play.Call("FightOptions.StartShowReward");
        // Waits for the chest pop-up of the rank gift, opened by the reward sequence.
        Assert.True(Play.RunUntil(() => PopUpManager.Instance.currentPopUp is PopUpChest));
        PopUpChest chest = (PopUpChest)PopUpManager.Instance.currentPopUp;
        Assert.NotNull(chest.content);
        Assert.NotEqual("", chest.contentText.text);
        // The rank 4 gift is marked raised, and GetFromId no longer returns it as a Chest, so it
        // cannot be opened a second time.
        Assert.True(GameManager.instance.rankSkins.rankGifts.list.Single(g => g.rankId == 4).raised);
        Assert.Null(GameManager.instance.rankSkins.rankGifts.GetFromId<Chest>(null, 4));
    }

    [Fact]
    public void TheBotRefusesARevengeATalkIsSentAndTheArenaOpensAgain()
    {
        ToPhase4(true);

        // The arena's opponent is the bot, which answers a revenge request with a refusal pop-up.
        Play.Call("FightOptions.AskRevenge");
        Assert.True(Play.RunUntil(() => (PopUpManager.Instance.currentPopUp as PopUpInfo)?.message.text == "Your opponent does not want a revenge."));
        // The revenge button is disabled after the refusal.
        Assert.False(P4.revengeButton.interactable);
        Play.Call("PopUpInfo.Hide");

        Play.Call("P4TalkManager.OpenTalks");
        // Three talk choices are offered; choosing the first one closes the list after a short
        // wait.
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<PopUpTalksItem>().Length);
        Play.Call("PopUpTalksItem#1.OnClick");
        Play.Wait(0.5f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopUpTalksItem>());
        PhotonGameNetwork.instance.ReceiveP4Talks(2);   // the opponent's talk, as its RPC arrives
        Assert.Equal("I want a revenge!", UnityEngine.Object.FindObjectOfType<P4TalkManager>().opponentSentence.text);

        Play.Call("FightOptions.GoToFighersSeeker");
        // Leaving for a new search returns to the menu's Arena state and drops the fight's
        // singletons, so no fight state carries into the next one.
        Assert.True(Play.RunUntil(() => Scene == "Main Menu" && MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Arena));
        Assert.Null(FighterManager.instance);
        Assert.Null(Player2Mgr.instance);
    }

    [Fact]
    public void TheLeaderboardsListTheWorldFromTheServerAndTheFriendsByRank()
    {
        // Profile 3 gets rank 50 before the lists are built, which sets its place in the orders
        // checked below.
        SetRank(3, 50);
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Arena");
        Play.Call("PhasePre0Manager.OpenRank");
        var board = UnityEngine.Object.FindObjectOfType<WorldRankManager>();
        // The world list is filled from the server's answer; four items means it has arrived.
        Assert.True(Play.RunUntil(() => board.scrollZones[0].GetComponentsInChildren<WorldRankItem>().Length == 4));

        Assert.Equal(new[] { "Friend", "Newbie", "Player", "Creator" }, board.scrollZones[0].GetComponentsInChildren<WorldRankItem>().Select(i => i.userName.text));
        // The player's own place is shown with two digits.
        Assert.Equal("03", board.myRank.rank.text);
        Play.Call("WorldRankManager.OnTabClick", "Friends");
        // The friends tab holds only the player and the friend, in rank order.
        Assert.Equal(new[] { "Friend", "Player" }, board.scrollZones[1].GetComponentsInChildren<WorldRankItem>().Select(i => i.userName.text));
    }

    [Fact]
    public void AFirstForgeUnlocksItsAchievementWhoseRewardComesAsAGiftMailAndMovesTheForgeQuest()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Armory");
        Play.Call("EquipmentSelectorManager.OnForgeEvent");   // the forge's scene event

        // The achievement's reward reaches the server as a mail; the wait polls the player's
        // stored emails for it.
        Assert.True(Play.RunUntil(() => Server(s => s.Of("emails", 1).Any(m => (string)m["message"] == "##Achievements:AchievementMessage##"))));
        JsonObject mail = Server(s => s.Of("emails", 1).Single(m => (string)m["message"] == "##Achievements:AchievementMessage##"));
        Assert.Equal((int)EmailsS.MessageType.Gift, Store.ToInt(mail["type"]));
        Assert.Equal((int)EmailsS.AttachmentType.Gems, Store.ToInt(mail["attachment"]["type"]));
        Assert.Equal(10, Store.ToInt(mail["attachment"]["count"]));
        // Only the forge achievement ends, Level2 stays open, and the EquipmentForge quest moves
        // one step.
        Assert.True(GameManager.instance.achievements.list.Single(a => a.unicID == "FirstForge").Ended);
        Assert.False(GameManager.instance.achievements.list.Single(a => a.unicID == "Level2").Ended);
        Assert.Equal(1, GameManager.instance.quests.list.Single(q => q.eventId == "EquipmentForge").currentStep);
    }

    /// <summary>
    /// Each case compares value with trigger: GE 1 &gt;= 1 true, GT 1 &gt; 1 false, LE 0 &lt;= 1
    /// true, NE 2 != 2 false.
    /// </summary>
    [Theory]
    [InlineData("GE", 1, 1, true)]
    [InlineData("GT", 1, 1, false)]
    [InlineData("LE", 0, 1, true)]
    [InlineData("NE", 2, 2, false)]
    [InlineData("3", 2, 1, true)]   // a watcher attribute may give the key by number: GE
    public void AComparisonKeyComparesTheWatchedValueWithItsTrigger(string key, float value, float trigger, bool result)
    {
        // Enum.Parse accepts a member's name or its number as text, so "3" gives the member whose
        // value is 3.
        var parsed = (ComparativeKey)Enum.Parse(typeof(ComparativeKey), key);
        Assert.Equal(result, ComparisonTool.CheckFloatComparativeKey(parsed, value, trigger));
    }
}
