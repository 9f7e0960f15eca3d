/*
 * Drives the Room screen end to end against the test server, with the player as userId 1 inside
 * the Play. The friend, userId 2, acts from the test through its own hub connection (FriendOnline,
 * FriendSends) and through REST calls (FriendPosts); what the hub delivers to it is queued in
 * friendGot for FriendReceives to poll. FriendOnline must run before FriendSends or FriendPosts,
 * since it sets friendHub and friendToken. The Store is read and changed only under Store.Lock.
 * Tests that neither clear nor seed friendships rely on the store holding one accepted friendship
 * between users 1 and 2.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignalR.Client._20.Hubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Room (menu Room): search and request, accept, online through the hub, the menu's badges, chat, energy gifts as mails taken once,
/// duel invitation, removal, unknown game id, the 50-friend limit; the hub's "TYPE|id|text" messages.
/// The second account (friend@example.com, userId 2) is its hub connection and its REST calls.</summary>
public class FriendsTests : IDisposable
{
    readonly Play play = new Play();
    /// <summary>
    /// Filled on the hub's callback thread and polled from the test, hence a concurrent queue.
    /// </summary>
    readonly ConcurrentQueue<string> friendGot = new ConcurrentQueue<string>();
    IHubProxy friendHub;
    string friendToken;

    public void Dispose() => play.Dispose();

    GameServer.Store Store => play.server.Store;

    void FriendOnline()
    {
        // One token for userId 2 authorises both the hub connection and FriendPosts.
        lock (Store.Lock) friendToken = Store.NewToken(2);
        var connection = new HubConnection(play.server.Url.TrimEnd('/') + "/signalr/hubs", new Dictionary<string, string> { { "Bearer", friendToken } });
        friendHub = connection.CreateProxy("TestHub");
        // Queues the "message" field of the first argument of each newMessageReceived call, such
        // as "REQUEST|1".
        friendHub.Subscribe("newMessageReceived").Data += d => friendGot.Enqueue(((JToken)d[0])["message"].ToString());
        connection.Start();
    }

    bool FriendReceives(string message) => Play.RunUntil(() => friendGot.Contains(message));

    void FriendSends(string message)
    {
        string player;
        // The player's entry in Store.Signal is passed as the SendToClient target.
        lock (Store.Lock) player = Store.Signal[1];
        friendHub.Invoke("SendToClient", player, message);
    }

    int FriendPosts(string call, string json)
    {
        using var http = new HttpClient();
        // Returns the status code as an int so tests can assert 200; the call blocks on Result.
        http.DefaultRequestHeaders.Add("authorization", "bearer " + friendToken);
        return (int)http.PostAsync(play.server.Url.TrimEnd('/') + "/" + call, new StringContent(json, Encoding.UTF8, "application/json")).Result.StatusCode;
    }

    void OpenRoom()
    {
        play.ToMainMenu();
        Play.Call("MenusNavigator.ChangeState", "Room");
        // Waits until there is a row for every friend in GameManager, so tests can index
        // FriendManager.friends at once.
        Assert.True(Play.RunUntil(() => FriendManager.instance != null && FriendManager.instance.friends.Count == GameManager.instance.friends.list.Count));
    }

    void Search(string gameId)
    {
        // The Searched tab's scroll zone is switched on before typing, then SearchFriend runs with
        // the typed game id.
        Play.Call("FriendManager.OnTabClick", "Searched");
        Play.Call("FriendManager/scrollableZones2.SetActive", "true");
        GamePlayer.TypeInto("FriendManager/searchedFriendId", gameId);
        Play.Call("FriendManager.SearchFriend");
    }

    /// The player (userId 1) with n accepted friends made on the server (userIds 100...).
    void SeedFriends(int n)
    {
        lock (Store.Lock)
        {
            Store.Friendships.Clear();
            // For n = 2 this makes users 100 and 101 (game ids F100, F101), each a copy of userId
            // 2's profile with an accepted friendship toward the player. Any existing friendship,
            // including the one with userId 2, is removed first.
            for (int id = 100; id < 100 + n; id++)
            {
                var profile = (JsonObject)Store.Profiles[2].DeepClone();
                profile["userId"] = id;
                profile["gameId"] = "F" + id;
                Store.Profiles[id] = profile;
                Store.Friendships.Add(new JsonObject { ["userId"] = id, ["friendId"] = 1, ["accepted"] = true });
            }
        }
    }

    [Fact]
    public void SearchingAGameIdAndRequestingMakesAFriendOnceAccepted()
    {
        // With no friendship, FRIEND02 comes up as a stranger to request.
        lock (Store.Lock) Store.Friendships.Clear();
        FriendOnline();
        OpenRoom();

        Search("FRIEND02");
        Assert.True(Play.RunUntil(() => FriendManager.instance.friends.Count == 1));
        Search("FRIEND02");   // again: the first search's row leaves the list with the screen
        Assert.True(Play.RunUntil(() => FriendManager.instance.friends.Count == 1 && FriendManager.instance.friends[0] != null));
        Assert.Equal("Friend", FriendManager.instance.friends[0].userName.text);
        // Sends the request, which reaches the friend as REQUEST|1 through the hub.
        Play.Call("FriendItemList.AddFriend");
        Assert.True(FriendReceives("REQUEST|1"));

        // The friend accepts over REST, then tells the player through the hub. The row then shows
        // the friend online (states0) with the accepted buttons, and the count becomes 1 / 50.
        Assert.Equal(200, FriendPosts("Friends/Accept", "[2,1]"));
        FriendSends("ACCEPT|2");
        Assert.True(Play.RunUntil(() => FriendManager.instance.friends.Any(f => f.friend.friendAcceptedId != 0)));
        FriendItemList item = FriendManager.instance.friends.Single();
        Assert.True(item.friend.isConnected);
        Assert.Equal("states0", item.state.sprite.name);
        Assert.True(item.AcceptedButtons[2].activeSelf);
        Assert.Equal("1 / 50", FriendManager.instance.totalFriends.text);
    }

    [Fact]
    public void AcceptingARequestTellsTheFriendAndMailsThem()
    {
        lock (Store.Lock) Store.Friendships.Clear();
        FriendOnline();
        // The friend's request exists before the Room opens, so the row appears with its request
        // buttons.
        Assert.Equal(200, FriendPosts("Friends/Add", "[2,1]"));
        OpenRoom();
        Assert.True(FriendManager.instance.friends.Single().RequestButtons[0].activeSelf);

        Play.Call("FriendItemList.Accept");

        Assert.True(FriendReceives("ACCEPT|1"));
        // Accepting also mails an InvitationAccepted message to userId 2.
        Assert.True(Play.RunUntil(() => { lock (Store.Lock) return Store.Of("emails", 2).Any(e => (int)e["type"] == (int)EmailsS.MessageType.InvitationAccepted); }));
        lock (Store.Lock) Assert.True((bool)Store.Friendship(1, 2)["accepted"]);
    }

    [Fact]
    public void ARequestArrivingInTheMainMenuLeavesTheMenuBadgeOnForTheWaitingMail()
    {
        lock (Store.Lock) Store.Friendships.Clear();
        FriendOnline();
        play.ToMainMenu();
        Image badge = UnityEngine.Object.FindObjectOfType<MainMenuNotifiableDropDownMenu>().notifObject;
        Assert.True(badge.enabled);   // the welcome mail

        Assert.Equal(200, FriendPosts("Friends/Add", "[2,1]"));
        // Posting stores the request; the hub message is what the running game reacts to.
        FriendSends("REQUEST|2");

        // The Room badge turns on while the menu badge stays on.
        Assert.True(Play.RunUntil(() => UnityEngine.Object.FindObjectOfType<MainMenuNotifiableRoom>().notifObject.enabled));
        Assert.True(badge.enabled);
    }

    [Fact]
    public void AnOfflineFriendsButtonGreysAndTakesBackItsOwnColourOnline()
    {
        FriendOnline();
        OpenRoom();
        FriendItemList item = FriendManager.instance.friends.Single();
        Image icon = new GameObject("Icon").AddComponent<Image>();   // the duel button's icon, as its prefab holds it
        icon.transform.SetParent(item.AcceptedButtons[3].transform, false);
        // The icon is added before the first greying, so InteractableButtonManager records red as
        // its own colour and restores it once the friend is online again.
        icon.color = Color.red;

        FriendSends("DISCONNECTED|2");
        Assert.True(Play.RunUntil(() => !item.friend.isConnected));
        Assert.NotEqual(Color.red, icon.color);
        FriendSends("CONNECTED|2");
        Assert.True(Play.RunUntil(() => item.friend.isConnected));
        Assert.Equal(Color.red, icon.color);
    }

    [Fact]
    public void ChatMessagesAreRelayedBothWays()
    {
        FriendOnline();
        OpenRoom();

        // Opening the chat notifies the friend with CHATREQUEST|1 before the Chat window is looked
        // for.
        Play.Call("FriendItemList.Chat");
        Assert.True(FriendReceives("CHATREQUEST|1"));
        Chat chat = null;
        Assert.True(Play.RunUntil(() => (chat = UnityEngine.Object.FindObjectOfType<Chat>()) != null));
        chat.inputText.text = "hello friend";
        Play.Call("Chat.Send");
        Assert.True(FriendReceives("CHAT|1|hello friend"));

        chat.inputText.text = "half a repl";   // being typed when the answer comes
        FriendSends("CHAT|2|hi back");
        // An incoming line shows as "name : text" without touching what the player is typing.
        Assert.True(Play.RunUntil(() => chat.chatPanel.GetComponentsInChildren<Text>().Any(t => t.text == "Friend : hi back")));
        Assert.Equal("half a repl", chat.inputText.text);
    }

    [Fact]
    public void AnEnergyGiftToAllFriendsArrivesAsAMail()
    {
        FriendOnline();
        OpenRoom();

        // With only the one friend, one hub notice and one mail result: a FriendGift with an
        // Energy attachment of count 1.
        Play.Call("FriendManager.SendToAll");

        Assert.True(FriendReceives("EMAIL|1"));
        lock (Store.Lock)
        {
            JsonObject mail = Store.Of("emails", 2).Single();
            Assert.Equal((int)EmailsS.MessageType.FriendGift, (int)mail["type"]);
            var attachment = JsonConvert.DeserializeObject<EmailsS.Attachment>((string)mail["attachmentJson"]);
            Assert.Equal(EmailsS.AttachmentType.Energy, attachment.type);
            Assert.Equal(1, attachment.count);
        }
    }

    [Fact]
    public void GiftsToAllCountOnlyTheFriendsSentAGift()
    {
        SeedFriends(2);
        // LastGift is keyed by (sender, receiver); marking 100 as gifted today leaves only 101 to
        // get a mail.
        lock (Store.Lock) Store.LastGift[(1, 100)] = DateTime.Now;   // the first one had a gift today
        OpenRoom();
        long before = GameManager.instance.playerProfil.user.battlePoint;

        Play.Call("FriendManager.SendToAll");

        Assert.True(Play.RunUntil(() => { lock (Store.Lock) return Store.Of("emails", 101).Any(); }));
        // Gives the client a second to apply the medal after the mail is stored.
        Play.Wait(1);
        Assert.Equal(before + 1, GameManager.instance.playerProfil.user.battlePoint);   // one medal, for the one gift sent
    }

    [Fact]
    public void AGiftsAttachmentIsTakenOnceAndTheMailDeleted()
    {
        // Energy starts at 3, so a gift taken once makes it 4 on both client and server.
        lock (Store.Lock) { Store.Profiles[1]["energy"] = 3; Store.Daily[1]["taken"] = true; }
        FriendOnline();
        play.ToMainMenu();
        // The friend posts the gift mail (type 2) itself; the hub notice then makes it appear in
        // the inbox.
        Assert.Equal(200, FriendPosts("Emails/SendEmail", JsonConvert.SerializeObject(new EmailsS { senderId = 2, destinationId = 1, type = 2, subject = "##Friends:FriendGiftTitle##",
            attachmentJson = "{\"type\":2,\"attachmentId\":-1,\"count\":1}" })));
        FriendSends("EMAIL|1");
        InBoxFriendGift gift = null;
        Assert.True(Play.RunUntil(() => (gift = UnityEngine.Object.FindObjectOfType<InBoxFriendGift>()) != null));

        // The second Open must not add energy again: 4, not 5, is expected below.
        gift.Open();
        gift.Open();

        Assert.True(Play.RunUntil(() => { lock (Store.Lock) return !Store.Of("emails", 1).Any(e => (int)e["type"] == 2); }));
        Play.Wait(1f);
        Assert.Equal(4, EnergyMgr.instance.GetEnergyAmount());
        lock (Store.Lock) Assert.Equal(4, (int)Store.Profiles[1]["energy"]);
        Assert.Null(UnityEngine.Object.FindObjectOfType<InBoxFriendGift>());
    }

    [Fact]
    public void ADuelInvitationLandsInTheOthersInbox()
    {
        FriendOnline();
        OpenRoom();

        // Both directions are checked: the player's invitation reaches the friend as DUEL|1, and
        // the friend's DUEL|2 creates an inbox item titled with the friend's name.
        Play.Call("FriendItemList.Duel");
        Assert.True(FriendReceives("DUEL|1"));

        FriendSends("DUEL|2");
        InBoxFriendDuel duel = null;
        Assert.True(Play.RunUntil(() => (duel = UnityEngine.Object.FindObjectOfType<InBoxFriendDuel>()) != null));
        Assert.Equal("Friend challenges you to a duel!", duel.title.text);
    }

    [Fact]
    public void RemovingAFriendEndsTheFriendship()
    {
        OpenRoom();

        Play.Call("FriendItemList.Delete");
        // Confirms the removal in the yes/no pop-up; the friendship then leaves the server and the
        // list.
        Play.Call("PopUpYesNo.OnClicked", "true");

        Assert.True(Play.RunUntil(() => FriendManager.instance.totalFriends.text == "0 / 50"));
        Assert.Empty(FriendManager.instance.friends);
        lock (Store.Lock) Assert.Null(Store.Friendship(1, 2));
    }

    [Fact]
    public void AnUnknownGameIdFindsNoOne()
    {
        OpenRoom();
        // Console output is captured to catch the search error, and it is put back in finally even
        // when the wait fails.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Search("NOPE99");
            Assert.True(Play.RunUntil(() => log.ToString().Contains("Search friend error : Value not exist")));
        }
        finally { Console.SetOut(console); }
        Assert.Equal(0, FriendManager.instance.scrollableZones[(int)FriendManager.FriendTab.Searched].childCount);
    }

    [Fact]
    public void PastFiftyFriendsNoRequestIsSent()
    {
        // Friends.MAXFRIENDS accepted friends fill the list, and the count reads 50 / 50.
        SeedFriends(Friends.MAXFRIENDS);
        OpenRoom();
        Assert.Equal("50 / 50", FriendManager.instance.totalFriends.text);

        Search("FRIEND02");
        // The search adds a 51st row for the stranger. Its AddFriend must open the FriendLimit
        // pop-up instead of sending a request.
        Assert.True(Play.RunUntil(() => FriendManager.instance.friends.Count == 51));
        Play.Call("FriendItemList#50.AddFriend");

        Assert.Equal("FriendLimit", PopUpManager.Instance.currentPopUp.name);
        lock (Store.Lock) Assert.Null(Store.Friendship(1, 2));
    }

    [Fact]
    public void TheFiftiethFriendCanBeAccepted()
    {
        // One below the limit plus a pending request from userId 2, so accepting makes the
        // fiftieth friend and must go through.
        SeedFriends(Friends.MAXFRIENDS - 1);
        lock (Store.Lock) Store.Friendships.Add(new JsonObject { ["userId"] = 2, ["friendId"] = 1, ["accepted"] = false });
        OpenRoom();

        Play.Call("FriendItemList.Accept");

        Assert.True(Play.RunUntil(() => { lock (Store.Lock) return (bool)Store.Friendship(1, 2)["accepted"]; }));
    }

    [Fact]
    public void TheHubsStatusMessagesSetTheFriendsState()
    {
        play.ToMainMenu();
        Friends friends = GameManager.instance.friends;
        var changes = new List<string>();
        // Records each state change as "id:state"; msg wraps a text the way the hub's payload
        // holds it.
        friends.OnChangeState = (id, on) => changes.Add(id + ":" + on);
        Func<string, object[]> msg = m => new object[] { JToken.FromObject(new { message = m }) };

        HubClient.instance.OnReceiveMsg(msg("DISCONNECTED|2"));
        Assert.False(friends.GetFromId(2).isConnected);
        // CONNECTED|1 names the player and CHAT is not a state message, so only the two changes
        // for userId 2 are expected.
        HubClient.instance.OnReceiveMsg(msg("CONNECTED|2"));
        HubClient.instance.OnReceiveMsg(msg("CONNECTED|1"));
        HubClient.instance.OnReceiveMsg(msg("CHAT|2|not in the room"));

        Assert.True(friends.GetFromId(2).isConnected);
        Assert.Equal(new[] { "2:False", "2:True" }, changes);
    }
}
