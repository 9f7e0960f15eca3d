using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialTests : IDisposable
{
    readonly Play play = new Play();
    readonly ITestOutputHelper output;
    public TutorialTests(ITestOutputHelper o) { output = o; }

    public void Dispose() => play.Dispose();

    static EquipmentSelectorManager Armory => UnityEngine.Object.FindObjectOfType<EquipmentSelectorManager>();
    static string Texts() => string.Join(" | ", UnityEngine.Object.FindObjectsOfType<DialogueManager>().Select(d => d.spitchText.text));

    [Fact]
    public void Scratch()
    {
        lock (play.server.Store.Lock) play.server.Store.Profiles[3]["doneTutorials"] = new JsonArray(1);
        play.ToMainMenu("newbie@example.com");
        Play.Call("MenusNavigator.ChangeState", "Armory");
        Play.Wait(0.5f);
        Armory.equipmentList.First(i => i.userEquipment.id == 72).OnItemClick();
        Play.Call("EquipmentSelectorEquipmentDisplayer.OnForgeClick");
        Play.Wait(5);
        output.WriteLine("1 " + TutorialManager.CurrentTutorial?.CurrentStep() + " " + Texts());
        Play.Call("DialogueManager.OnTouch"); Play.Wait(1);
        output.WriteLine("2 " + TutorialManager.CurrentTutorial?.CurrentStep() + " " + Texts());
        Play.Wait(5);
        output.WriteLine("3 " + TutorialManager.CurrentTutorial?.CurrentStep() + " " + Texts());
        Armory.equipmentList.First(i => i.userEquipment.id == 73).OnItemClick();
        Play.Wait(1);
        output.WriteLine("4 " + TutorialManager.CurrentTutorial?.CurrentStep() + " " + Texts() + " forge " + Armory.equipmentForge.forgeButton.interactable);
        Play.Call("EquipmentSelectorEquipmentForge.OnForgeClick");
        Play.Wait(6);
        output.WriteLine("5 " + TutorialManager.CurrentTutorial?.CurrentStep() + " " + Texts() + " gems " + GameManager.instance.playerProfil.user.gems);
        Play.Call("DialogueManager.OnTouch"); Play.Wait(1);
        Play.Call("DialogueManager.OnTouch"); Play.Wait(6);
        output.WriteLine("6 " + TutorialManager.CurrentTutorial?.CurrentStep() + " " + Texts() + " gems " + GameManager.instance.playerProfil.user.gems + " done " + string.Join(",", GameManager.instance.playerProfil.user.doneTutorials));
    }
}
