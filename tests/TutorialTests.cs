/*
 * Runs the tutorials as the seeded newbie account, profile 3, and the how-to-play screen as the
 * default account. ReadLine advances dialogue the way touches would. Progress is read from
 * TutorialManager's current step and from profile 3's doneTutorials list on the server. Seed
 * changes the profile before login, so the client starts from that state. Server polls a condition
 * under the store's lock until it holds, which is how tests wait for the server to record a
 * finished tutorial.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

/// <summary>Tutorials and their dialogues for a new player (newbie, userId 3), and the how-to-play screen.</summary>
public class TutorialTests : IDisposable
{
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    static DialogueManager Dialogue => UnityEngine.Object.FindObjectOfType<DialogueManager>();
    static EquipmentSelectorManager Armory => UnityEngine.Object.FindObjectOfType<EquipmentSelectorManager>();
    static string Step => TutorialManager.CurrentTutorial?.CurrentStep();
    static string Say(string key) => TranslationManager.GetTranslationStatic(key, "Tutorial");
    bool Server(Func<bool> done) => Play.RunUntil(() => { lock (play.server.Store.Lock) return done(); });
    /// <summary>
    /// Returns true once the tutorial id is in the stored doneTutorials array, or false when
    /// RunUntil's default 60 seconds run out.
    /// </summary>
    bool Done(int tutorialId) => Server(() => play.server.Store.Profiles[3]["doneTutorials"].AsArray().Any(t => Store.ToInt(t) == tutorialId));
    void Seed(string field, JsonNode value) { lock (play.server.Store.Lock) play.server.Store.Profiles[3][field] = value; }

    /// The player reads a line: a touch writes the rest of it at once, another leaves it.
    static void ReadLine()
    {
        // Waits for the typing of the line to begin.
        Assert.True(Play.RunUntil(() => Dialogue != null && Dialogue.spitchText.text.Length > 0, 5));
        // While a line is being typed, a touch fills it in at once, so the last touch always
        // advances from a complete line.
        if (!Dialogue.IsSpitchFinished())
            Play.Call("DialogueManager.OnTouch");
        Play.Call("DialogueManager.OnTouch");
        // A second of game time lets the next line or step start.
        Play.Wait(1);
    }

    /// Opens the forge on equipment 72 with the Hyena's tutorial done.
    void OpenForge()
    {
        // Marks tutorial 1 as done, so the Hyena tutorial does not start and the forge tutorial
        // can.
        Seed("doneTutorials", new JsonArray(1));
        play.ToMainMenu("newbie@example.com");
        Play.Call("MenusNavigator.ChangeState", "Armory");
        // Half a second of game time lets the Armory build its list before the test searches it.
        Play.Wait(0.5f);
        Armory.equipmentList.First(i => i.userEquipment.id == 72).OnItemClick();
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnForgeClick");
        Play.Wait(0.5f);
    }

    [Fact]
    public void TheFirstTutorialTalksUntilItsEndIsRecordedAndNotReplayed()
    {
        play.ToMainMenu("newbie@example.com");
        // HyenaArrivedTutorial starts on its own at the newbie's first main menu.
        Assert.True(Play.RunUntil(() => Dialogue != null && Dialogue.spitchText.text == Say("HyenaWelcome"), 10));
        Assert.IsType<HyenaArrivedTutorial>(TutorialManager.CurrentTutorial);

        ReadLine();
        ReadLine();
        // This touch finishes typing the third line, so its full text can be compared.
        Play.Call("DialogueManager.OnTouch");
        Assert.Equal(Say("HyenaFight"), Dialogue.spitchText.text);
        // The last touch ends the talk and loads the Phase0 fight, after which tutorial 1 is
        // stored as done.
        Play.Call("DialogueManager.OnTouch");

        Assert.True(Play.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Phase0", 10));
        Assert.False(TutorialManager.IsPresent);
        Assert.True(Done(1));

        // Resetting the engine while keeping the same server acts as a restart; the stored record
        // keeps the Hyena tutorial from playing again.
        Engine.Reset();
        GamePlayer.RegisterScenes();
        play.ToMainMenu("newbie@example.com");
        Play.Wait(2);
        Assert.Null(Dialogue);
        Assert.True(GameManager.instance.tutorialTriggers.IsFinshied("HyenaArrived"));
    }

    [Fact]
    public void ADialogueShowsItsSpeakerOnItsSideWithItsExpressionAndWritesItsText()
    {
        play.ToMainMenu("newbie@example.com");
        Assert.True(Play.RunUntil(() => Dialogue != null && Dialogue.spitchText.text.Length > 0, 10));
        // Assert.StartsWith takes the expected prefix first, so this checks that the partly typed
        // text is the start of the full line.
        Assert.StartsWith(Dialogue.spitchText.text, Say("HyenaWelcome"));
        Assert.Equal("Sensei", Dialogue.speakerLeft.speakerName.text);
        Assert.Equal("SenseiSmile", Dialogue.speakerLeft.speakerExpression.sprite.name);
        Assert.True(Dialogue.speakerLeft.speakerExpression.enabled);

        ReadLine();
        Play.Call("DialogueManager.OnTouch");
        // On the second line the Hyena speaks on the right, which hides the left speaker and shows
        // no expression.
        Assert.Equal(Say("HyenaThreat"), Dialogue.spitchText.text);
        Assert.Equal("Hyena", Dialogue.speakerRight.speakerName.text);
        Assert.True(Dialogue.speakerRight.speakerImage.gameObject.activeSelf);
        Assert.False(Dialogue.speakerLeft.speakerImage.gameObject.activeSelf);
        Assert.False(Dialogue.speakerRight.speakerExpression.enabled);
    }

    [Fact]
    public void TheForgeTutorialRunsOnTheFirstForgeGivesItsGemsAndEnds()
    {
        OpenForge();
        Assert.IsType<TutorialForge>(TutorialManager.CurrentTutorial);
        Assert.True(Play.RunUntil(() => Dialogue.spitchText.text == Say("ForgeIntro"), 10));
        ReadLine();
        // After the intro the tutorial waits for a material, then for the forge click once
        // equipment 73 is chosen.
        Assert.Equal("ChooseMaterial", Step);

        Armory.equipmentList.First(i => i.userEquipment.id == 73).OnItemClick();
        Assert.Equal("ForgeClick", Step);
        Play.Call("EquipmentSelectorEquipmentForge.OnForgeClick");
        Assert.True(Play.RunUntil(() => Step == "ForgeBar"));
        ReadLine();
        // Reaching the forge bar pays the tutorial's gems, which puts 20 on the server, and
        // records tutorial 2 as done.
        Assert.True(Server(() => Store.ToInt(play.server.Store.Profiles[3]["gems"]) == 20));
        Assert.True(Done(2));

        // Three seconds pass before the step that asks the player to speed up time.
        Play.Wait(3);
        Assert.Equal("AccelerateTime", Step);
        Play.Call("EquipmentSelectorManager.OnForgeClick");
        Play.Call("EquipmentSmithSlot.Retrieve");
        Assert.Equal("IdleState", Step);
        Play.Call("PopUpUseRessources.Exchange");
        // Exchange pays to finish the forging. Excluding PopUpUseRessources, which counts as a
        // PopUpInfo here, waits for the popup that follows the exchange popup.
        Assert.True(Play.RunUntil(() => PopUpManager.Instance.currentPopUp is PopUpInfo info && !(info is PopUpUseRessources)));
        Play.Call("PopUpInfo.Hide");
        Assert.True(Play.RunUntil(() => Step == "Retrieve"));
        ReadLine();
        Assert.True(Play.RunUntil(() => !TutorialManager.IsPresent, 5));
    }

    [Fact]
    public void TheForgeLessonIsSkippedFromItsDialogueAndNotOfferedAgain()
    {
        OpenForge();
        Assert.True(Play.RunUntil(() => Dialogue.spitchText.text == Say("ForgeIntro"), 10));
        ReadLine();
        Assert.True(Play.RunUntil(() => Dialogue != null && Dialogue.spitchText.text == Say("ForgeChoose"), 10));
        // Reading past the ForgeChoose line, instead of choosing a material, ends the lesson.
        ReadLine();

        Assert.True(Play.RunUntil(() => !TutorialManager.IsPresent, 5));
        Assert.True(Done(2));
        // The skipped lesson still counts as done, but the client keeps its 10 gems.
        Assert.Equal(10, GameManager.instance.playerProfil.user.gems);
        Play.Call("EquipmentSelectorEquipmentForge.Close");
        // Opening the forge again on equipment 72 starts no tutorial.
        Armory.equipmentList.First(i => i.userEquipment.id == 72).OnItemClick();
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnForgeClick");
        Play.Wait(1);
        Assert.False(TutorialManager.IsPresent);
    }

    [Fact]
    public void NoTutorialStartsWhereTheTriggersTermsAreNotMet()
    {
        // Level 2 fails the Hyena's terms, though its tutorial still counts as available.
        Seed("level", new JsonObject { ["Level"] = 2, ["Xp"] = 0 });
        play.ToMainMenu("newbie@example.com");
        Play.Wait(2);

        Assert.False(TutorialManager.IsPresent);
        Assert.False(GameManager.instance.tutorialTriggers.CheckTerms(1));   // the Hyena comes at level 1 only
        Assert.False(GameManager.instance.tutorialTriggers.CheckTerms(2));   // the forge's only from the forge
        Assert.True(GameManager.instance.tutorialTriggers.IsTutorialAvailable(1));
    }

    [Fact]
    public void TheHowToPlayScreenOpensFromTheMenuAndTurnsItsPages()
    {
        play.ToMainMenu();
        HowToPlayMgr howTo = UnityEngine.Object.FindObjectOfType<HowToPlayMgr>();
        // The panel exists before it is shown and starts on page 1 of 2.
        Assert.Equal("1 / 2", howTo.pagesTxt.text);

        Play.Call("MainMenuMgr.ShowHowToPlay");
        Assert.True(howTo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
        // Selecting item 1 and turning the page reaches the last page. The next button is then
        // disabled, item 1 is highlighted in white while item 0 turns fully transparent, and item
        // 1's page is fully visible.
        Play.Call("HowToPlayMgr.SelectItem", "1");
        Play.Call("HowToPlayMgr.NextPage");

        Assert.Equal("2 / 2", howTo.pagesTxt.text);
        Assert.False(howTo.next.interactable);
        Assert.True(howTo.previous.interactable);
        Assert.Equal(Color.white, howTo.highlightedImageElements[1].color);
        Assert.Equal(0f, howTo.highlightedImageElements[0].color.a);
        Assert.Equal(1f, howTo.tutorialGOElements[1].GetComponent<CanvasGroup>().alpha);
        Assert.Equal(Color.white, howTo.tutorialGOElements[1].transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().color);
    }
}
