/*
 * Checks the game's start against the test server and the save folder. Each test first arranges
 * the server's Store under its lock or writes FILE_NAME in Application.persistentDataPath. It then
 * drives its own Play up to the main menu, or up to the splash screen when the server is down, and
 * reads the loaded sets from GameManager.instance. The save tests round-trip through
 * ObjectSerializer, whose binder decides which saved types load.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;
using Xunit;
using S = Symbol.SymbolType;

/// <summary>The data sets at start: design data from data/, the player's sets from the server, the local save, the server down.</summary>
public class DataTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test has its own Play, which Dispose
    /// tears down.
    /// </summary>
    readonly Play play = new Play();

    public void Dispose() => play.Dispose();

    [Fact]
    public void TheStartFillsTheSetsFromDataAndTheServerWithAWeaponAddedToTheSeed()
    {
        // Added before the start so that the player's weapons set includes it; rarity 3 is read
        // back as Fantastic further down.
        lock (play.server.Store.Lock)
            play.server.Store.Items["weapons"].Add(JsonNode.Parse("{\"id\":90,\"userId\":1,\"equipmentId\":4,\"linkedSpirit\":-1,\"rarity\":3,"
                + "\"modifier\":{\"atkModifier\":30},\"iteratorForge\":\"\",\"isNew\":true,\"forgedCount\":0,\"forging\":false}").AsObject());
        play.ToMainMenu();

        GameManager gm = GameManager.instance;
        Assert.All(gm.spirits.list.Take(2), s => Assert.NotEmpty(gm.spiritSkins.GetSpiritSkins(s.id)));
        Assert.True(gm.JinraisItems.list.Count >= 3);
        Assert.NotNull(gm.gameSettings.GetSettingFromType("FightSystemGameSetting"));
        Assert.NotNull(gm.gameSettings.GetSettingFromType("MatchmakingGameSettings"));
        Assert.NotEmpty(gm.rankSkins.rankGifts.list);
        UserEquipment arrived = gm.userWeapons.list.Single(w => w.id == 90);
        Assert.Equal(Rarity.Fantastic, arrived.rarity);
        Assert.Equal("Fox Fang", gm.weapons.GetFromId(arrived.equipmentId).name);
        lock (play.server.Store.Lock)
        {
            Assert.Equal(play.server.Store.DailyRewards.Count, gm.dailyRewards.list.Count);
            Assert.Equal(play.server.Store.Of("spirits", 1).Count, gm.userSpirits.list.Count);
        }
    }

    [Fact]
    public void WhatWasSavedLocallyIsRestoredAtTheNextStart()
    {
        play.ToMainMenu();
        FightSymbolSequences learnt = GameManager.instance.fightSymbolSequences;
        learnt.AddFight(new[] { S.Rock, S.Paper, S.Rock, S.Scissors }, 2);
        learnt.Save(false);   // as FightOptions does after a bot fight
        Engine.Quit();        // SaveManager saves the profile
        string saveFolder = Application.persistentDataPath;

        using (var again = new Play())
        {
            // Points the second start at the first one's save folder before it starts, so it reads
            // that save.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
            again.ToMainMenu();
            FightSymbolSequences restored = GameManager.instance.fightSymbolSequences;
            // A different instance shows the sequences were loaded from the save and not kept in
            // memory; they are then compared by text (sequence, next symbol, count).
            Assert.NotSame(learnt, restored);
            Assert.Equal(learnt.list.Select(s => string.Join(",", s.sequence) + ">" + s.nextSymbol + "x" + s.occurence),
                         restored.list.Select(s => string.Join(",", s.sequence) + ">" + s.nextSymbol + "x" + s.occurence));
        }
    }

    [Fact]
    public void AnUnreadableSaveFileIsReplacedAndTheStartGoesOn()
    {
        // Three bytes that do not deserialize: the start must leave the sequences empty and write
        // a new save over them.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "FILE_NAME"), new byte[] { 1, 2, 3 });

        play.ToMainMenu();

        Assert.Empty(GameManager.instance.fightSymbolSequences.list);
        Assert.NotEqual(3, new FileInfo(Path.Combine(Application.persistentDataPath, "FILE_NAME")).Length);
    }

    [Fact]
    public void ASaveFileHoldingATypeOutsideTheGameIsNotReadButReplaced()
    {
        string path = Path.Combine(Application.persistentDataPath, "FILE_NAME");
        // Writes a scrambled System.Version. GameTypesBinder refuses it as a core type outside its
        // list, so the start replaces the file with a Dictionary<string, byte[]>, which the binder
        // accepts (string, and arrays of a primitive).
        ObjectSerializer.SerializeItem(path, ObjectSerializer.ObjectToByteArray(new Version(1, 0)));

        play.ToMainMenu();

        Assert.IsType<System.Collections.Generic.Dictionary<string, byte[]>>(ObjectSerializer.ByteArrayToObject(ObjectSerializer.DeserializeItem(path, false)));
    }

    [Fact]
    public void ASetTheServerCannotAnswerIsLoggedAndTheMainMenuStillOpens()
    {
        // With no boss event stored, the server cannot answer that set; the start leaves the list
        // empty and goes on.
        lock (play.server.Store.Lock) play.server.Store.BossEvent = null;

        play.ToMainMenu();

        Assert.Empty(GameManager.instance.bossEvents.list);
    }

    [Fact]
    public void WithTheServerDownTheGameShowsItsNetworkErrorAndQuitsCleanly()
    {
        // The server is gone before Start, so login fails. The network error pop-up shows on the
        // splash screen, no user id is set, and quitting still writes the save file.
        play.server.Dispose();

        play.Start();

        Assert.True(Play.RunUntil(() => PopUpManager.Instance != null && PopUpManager.Instance.currentPopUp != null));
        PopUpInfo popUp = PopUpManager.Instance.currentPopUp as PopUpInfo;
        Assert.Equal(TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"), popUp.title.text);
        Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(0, RestIO.instance.userId);
        Engine.Quit();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "FILE_NAME")));
    }
}
