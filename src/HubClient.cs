/*
 * Keeps one persistent SignalR hub connection for the game client, authenticated with the REST
 * login token, and turns pipe-delimited hub messages into friend, duel, chat and inbox updates.
 * Payloads from "newMessageReceived" arrive on the SignalR callback and go into a locked queue;
 * LateUpdate takes at most one per frame and passes it to OnReceiveMsg on Unity's main thread.
 * Restart, StartTimeOut and ResetTimeOut can all fall back to _hubConnection_Closed, which clears
 * the connection and calls StartSignalR again. isPaused decides whether a hub disconnect rebuilds
 * the connection or just stops it. Outgoing duel replies refresh the friend first, then send to
 * that friend's signalId.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

using SignalR.Client._20.Hubs;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class HubClient : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Static handle set in Awake to the latest HubClient and set back to null by Dispose.
    /// </summary>
    public static HubClient instance;

    public bool useSignalR = true;
    // -------------------------
    private HubConnection _hubConnection;
    /// <summary>
    /// Proxy for "TestHub", created in StartSignalR; every Invoke in this class goes through it, so
    /// those methods need StartSignalR to have run first.
    /// </summary>
    private IHubProxy _hubProxy;
    [SerializeField] private string signalRUrl = "https://www.game-hub.example/signalr/hubs";
    /// <summary>
    /// Subscription for "newMessageReceived"; its Data handler feeds the queue.
    /// </summary>
    private Subscription _subscription;
    /// <summary>
    /// Set to true only here, on a BUSY message.
    /// </summary>
    public bool opponentBusy = false;
    /// <summary>
    /// Set to true by StartTimeOut and cleared by Restart and ResetTimeOut; while true, an
    /// onDisconnected event stops the connection instead of rebuilding it.
    /// </summary>
    public bool isPaused = false;

    /// <summary>
    /// Shared between the SignalR callback thread, which enqueues, and the main thread, which
    /// dequeues; every access locks on the queue itself.
    /// </summary>
    private Queue<object[]> queue = new Queue<object[]>();
    // Use this for initialization
    void Awake()
    {
        instance = this;
        // Keeps the hub object and its connection alive across scene loads.
        DontDestroyOnLoad(gameObject);
        tag = "Destroy-Zone";
    }

    /// <summary>
    /// Holds the lock only for the dequeue, so OnReceiveMsg runs outside it; a burst of five
    /// messages takes five frames to handle.
    /// </summary>
    private void LateUpdate()
    {
        object[] msg = null;
        lock (queue)
        {
            if (queue.Count > 0)
                msg = queue.Dequeue();
        }
        if (msg != null)
        {
            OnReceiveMsg(msg);
        }
    }

    public void StartSignalR()
    {
        // Returns early both when a connection object already exists and when there is no login
        // token yet; in either case nothing is created.
        if (_hubConnection != null || RestIO.instance.Token == null)
        {
            Debug.Log("Hub already connected...");
            return;
        }

        Debug.LogWarning("Start hub");
        Dictionary<string, string> qs = new Dictionary<string, string>();
        // The access token goes to the hub as a query-string entry named "Bearer".
        qs.Add("Bearer", RestIO.instance.Token.access_token);

        _hubConnection = new HubConnection(signalRUrl, qs);
        _hubProxy = _hubConnection.CreateProxy("TestHub");


        // CLIENT WAITING THE MESSAGE
        _subscription = _hubProxy.Subscribe("newMessageReceived");
        // This handler runs on the SignalR thread, so it only enqueues; Unity objects are touched
        // later from LateUpdate.
        _subscription.Data += (data) =>
        {
            lock (queue)
            {
                queue.Enqueue(data);
            }
        };

        // On reconnect, starts the connection if it is not active and tells friends this user is
        // CONNECTED.
        _hubProxy.Subscribe("onReconnected").Data += (data) =>
        {
            Debug.LogWarning("Connection Hub Reconnected");

            if (!_hubConnection.IsActive)
                _hubConnection.Start();
            _hubProxy.Invoke("SendMessageNotifToFriends", GameManager.instance.playerProfil.user.userId, "CONNECTED");

        };

        _hubProxy.Subscribe("onDisconnected").Data += (data) =>
        {
            Debug.LogWarning("Connection Hub Disconnected paused :" + isPaused);
            // When not paused, Restart tears down and rebuilds; when paused, Closed is unhooked
            // first so that stopping does not lead to a rebuild.
            if (!isPaused)
            {
                Restart();
            }
            else
            {
                _hubConnection.Closed -= this._hubConnection_Closed;
                _hubConnection.Stop();
            }

        };

        _hubConnection.Start();
        _hubProxy.Invoke("ResetTimeOut");
    }

    /// <summary>
    /// Clears the paused state and rebuilds: an inactive or missing connection is rebuilt at once,
    /// an active one is stopped and rebuilt from its Closed event.
    /// </summary>
    public void Restart()
    {
        isPaused = false;

        if (_hubConnection != null)
        {
            Debug.Log("Hub Restart, active : " + _hubConnection.IsActive);
            if (!_hubConnection.IsActive)
            {
                _hubConnection_Closed();
            }
            else
            {
                // Subscribing before Stop ensures the Closed event that follows the stop triggers
                // the rebuild.
                _hubConnection.Closed += this._hubConnection_Closed;
                _hubConnection.Stop();
            }
        }
        else
        {
            _hubConnection_Closed();

        }


    }

    private void _hubConnection_Closed()
    {
        // Must be cleared first, because StartSignalR returns early while a connection object
        // exists.
        _hubConnection = null;
        StartSignalR();

    }

    /// <summary>
    /// Marks the client paused, makes sure the connection is started and asks the server to begin a
    /// disconnect timeout for this user; with no connection it only rebuilds and leaves isPaused
    /// unchanged.
    /// </summary>
    public void StartTimeOut()
    {
        if (_hubConnection != null)
        {
            isPaused = true;
            if (!_hubConnection.IsActive)
            {
                _hubConnection.Start();
            }
            _hubProxy.Invoke("UpdateSignal", GameManager.instance.playerProfil.user.userId);
            _hubProxy.Invoke("StartDisconnectTimeOut", GameManager.instance.playerProfil.user.userId);
        }
        else
        {
            _hubConnection_Closed();
        }
    }

    /// <summary>
    /// Clears the paused state and, on an active connection, tells the server to reset the timeout
    /// and update the signal; otherwise it rebuilds the connection.
    /// </summary>
    public void ResetTimeOut()
    {
        Debug.LogWarning("Reset timemout ");
        isPaused = false;
        if (_hubConnection != null)
        {
            Debug.LogWarning("Reset timemout :  hubConnected" + _hubConnection.IsActive + " is active " + _hubConnection.IsActive);
            if (_hubConnection.IsActive)
            {
                _hubProxy.Invoke("ResetTimeOut");
                _hubProxy.Invoke("UpdateSignal", GameManager.instance.playerProfil.user.userId);
            }
            else
            {
                _hubConnection_Closed();
            }
        }
        else
        {
            _hubConnection_Closed();
        }


    }

    /// <summary>
    /// Creates a group keyed by the user's id, then joins the groups of every friend in the current
    /// friends list.
    /// </summary>
    public void CreateOwnGroup()
    {
        _hubProxy.Invoke("CreateGroup", GameManager.instance.playerProfil.user.userId);
        JoinFriendsGroup(GameManager.instance.friends.list.ToArray());
    }

    public void SendToClient(string friendTokenId, string message)
    {
             // The Finished handler is empty, so the result of the send is not checked.
             _hubProxy.Invoke("SendToClient", friendTokenId, message).Finished += (sender, e) => { };
            
    }


    /// <summary>
    /// Invokes JoinAGroup with each friend's id paired with the user's id, then once more with the
    /// user's id in both positions.
    /// </summary>
    public void JoinFriendsGroup(FriendsS[] friends)
    {
        for (int i = 0; i < friends.Length; i++)
        {
            _hubProxy.Invoke("JoinAGroup", friends[i].id,GameManager.instance.playerProfil.user.userId);
        }
        _hubProxy.Invoke("JoinAGroup", GameManager.instance.playerProfil.user.userId, GameManager.instance.playerProfil.user.userId);
    }

    /// <summary>
    /// Coroutine form: the invoke is issued at once and the coroutine ends after yielding one
    /// frame.
    /// </summary>
    public IEnumerator  LeaveGroup(int id)
    {
        _hubProxy.Invoke("RemoveFromAGroup", id.ToString());
        yield return null;
    }

    /// <summary>
    /// Announces DISCONNECTED to friends before stopping the connection.
    /// </summary>
    void OnApplicationQuit()
    {
        _hubProxy.Invoke("SendMessageNotifToFriends", GameManager.instance.playerProfil.user.userId, "DISCONNECTED");
        _hubConnection.Stop();
    }


    /// <summary>
    /// Expects data[0] to be a JToken whose "message" field is text such as "CONNECTED|42";
    /// splitting on '|' gives {"CONNECTED","42"}, and args[0] is matched against MessageType names.
    /// Unmatched types are ignored.
    /// </summary>
    public void OnReceiveMsg(object[] data)
    {
        JToken jToken = data[0] as JToken;
        string message = jToken["message"].ToString();
        string [] args = message.Split('|'); 
        Debug.Log("OnReceiveMsg : " + args[0] + args[1]);
       
        if (args.Length > 0)
        {
            if (args[0] == MessageType.CONNECTED.ToString())
            {
                // The user's own id is filtered out; for "CONNECTED|42" with own id 7, friend 42
                // is marked online.
                if (int.Parse(args[1]) != GameManager.instance.playerProfil.user.userId)
                    GameManager.instance.friends.SetState(int.Parse(args[1]), true);
                return;
            }

            if (args[0] == MessageType.DISCONNECTED.ToString())
            {
                GameManager.instance.friends.SetState(int.Parse(args[1]), false);
                return;
            }

            if (args[0] == MessageType.ERROR.ToString())
            {
                Debug.Log("Hub Client error : " + args[1]);
                return;
            }

            // ACCEPT and REQUEST differ only in the inbox message type and the final flag (true
            // for ACCEPT, false for REQUEST); in "Main Menu" null is passed as the first argument,
            // elsewhere {false}.
            if (args[0] == MessageType.ACCEPT.ToString())
            {
                Scene scene = SceneManager.GetActiveScene();
                if (scene.name == "Main Menu")
                    GameManager.instance.friends.UpdateSO(null, FriendsHubCallback, new RequestState { id = int.Parse(args[1]), messageType = EmailsS.MessageType.InvitationAccepted }, true);
                else
                    GameManager.instance.friends.UpdateSO(new object[] { false }, FriendsHubCallback, new RequestState { id = int.Parse(args[1]), messageType = EmailsS.MessageType.InvitationAccepted }, true);

                return;
            }

            if (args[0] == MessageType.REQUEST.ToString())
            {
                Scene scene = SceneManager.GetActiveScene();
                if (scene.name == "Main Menu")
                    GameManager.instance.friends.UpdateSO(null, FriendsHubCallback, new RequestState { id = int.Parse(args[1]), messageType = EmailsS.MessageType.FriendInvitation }, false);
                else
                    GameManager.instance.friends.UpdateSO(new object[] { false }, FriendsHubCallback, new RequestState { id = int.Parse(args[1]), messageType = EmailsS.MessageType.FriendInvitation }, false);

                return;
            }

            // Builds a Duel email to this user from a known friend, with a translation placeholder
            // as text, and sends it; MessageSentcallback then refreshes the inbox and shows the
            // notification. Nothing happens without a NotificationManager or with an unknown
            // sender id.
            if (args[0] == MessageType.DUEL.ToString())
            {

                FriendsS friend = GameManager.instance.friends.GetFromId(int.Parse(args[1]));
                if (NotificationManager.instance != null && friend != null)
                {
                    EmailsS email = new EmailsS();
                    email.senderId = friend.id;
                    email.destinationId = GameManager.instance.playerProfil.user.userId;
                    email.type = (int)EmailsS.MessageType.Duel;
                    email.message = friend.name + " ##Inbox:DuelMessage##";
                    GameManager.instance.inGameMessages.Send(email, MessageSentcallback, friend);
                }
                return;
            }


            if (args[0] == MessageType.EMAIL.ToString())
            {
                Scene scene = SceneManager.GetActiveScene();

                // The inbox refresh is skipped while the "SystemFight" scene is active.
                if (scene.name != "SystemFight")
                    GameManager.instance.inGameMessages.UpdateSO(null, null, null, false);
                return;
            }

            if (args[0] == MessageType.DUELOK.ToString())
            {
                // args[1] is the sender's user id, which FriendsDuelRefreshCallback puts in its
                // DUELOK message; here AcceptInvitation gets the user's own id, the sender id and
                // true.
                StartCoroutine(ConnectionManager.AcceptInvitation(GameManager.instance.playerProfil.user.userId, int.Parse(args[1]), true));
                return;
            }

            if (args[0] == MessageType.DUELCANCEL.ToString())
            {
                ConnectionManager.CancelInvitationProcedure();
                PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, " " + TranslationManager.GetTranslationStatic("InvitCancel", "PopUpMisc"), " " + TranslationManager.GetTranslationStatic("DuelRequest", "PopUpMisc"));
                return;
            }

            if (args[0] == MessageType.BUSY.ToString())
            {
                // The flag stays set after the pop-up; nothing in this class resets it.
                opponentBusy = true;
                PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, " " + TranslationManager.GetTranslationStatic("FriendBusy", "Errors"), " ");

                return;
            }

            // Needs three fields, e.g. "CHAT|x|y", whose second and third parts go to
            // DisplayMessage; handled only in "Main Menu" while the Room menu is shown.
            if (args[0] == MessageType.CHAT.ToString())
            {
                Scene scene = SceneManager.GetActiveScene();

                if (scene.name == "Main Menu" && MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Room)
                {
                    if (FriendManager.instance != null)
                    {
                        FriendManager.instance.chatManager.DisplayMessage(args[1], args[2]);
                    }
                }
                return;
            }

            // Finds the friend list item by sender id, flags the incoming request and opens the
            // chat; an unknown id only logs a warning.
            if (args[0] == MessageType.CHATREQUEST.ToString())
            {
                Scene scene = SceneManager.GetActiveScene();

                if (scene.name == "Main Menu" && MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Room)
                {
                    if (FriendManager.instance != null)
                    {
                        int id = int.Parse(args[1]);
                        FriendItemList friendItemL = FriendManager.instance.friends.Find((FriendItemList f) => { return f.friend.id == id; });
                        if (friendItemL != null)
                        {
                            friendItemL.recieveChatRequest = true;
                            friendItemL.Chat();
                        }
                        else
                        {
                            Debug.LogWarning("Chat request error");
                        }
                    }
                }
                return;
            }

            // Closes the chat with the matching friend; a missing FriendManager logs a warning, a
            // missing list item is ignored.
            if (args[0] == MessageType.CHATQUIT.ToString())
            {
                Scene scene = SceneManager.GetActiveScene();

                if (scene.name == "Main Menu" && MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Room)
                {
                    
                    if (FriendManager.instance != null)
                    {
                        int id = int.Parse(args[1]);
                        FriendItemList friendItemL = FriendManager.instance.friends.Find((FriendItemList f) => { return f.friend.id == id; });
                        if (friendItemL != null)
                        {
                            FriendManager.instance.chatManager.Quit(friendItemL.friend);
                         }
                        
                    }
                    else
                    {
                        Debug.LogWarning("Chat quit error");
                    }
                }
                return;
            }
        }

    }


    /// <summary>
    /// First link of the DUEL chain: after a successful send the inbox is refreshed with the same
    /// friend as userState, and a failed send stops the chain silently.
    /// </summary>
    void MessageSentcallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            GameManager.instance.inGameMessages.UpdateSO(null, ReceivedMessageCallback, userState, false);
        }
    }

    /// <summary>
    /// Last link of the chain: shows the DUEL notification for the friend passed through userState.
    /// </summary>
    void ReceivedMessageCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            NotificationManager.instance.Show(MessageType.DUEL, (FriendsS)userState);
        }
    }

    /// <summary>
    /// Refreshes the friend first, and the callback then sends to that friend's signalId.
    /// </summary>
    public void SendAcceptDuel(FriendsS friend)
    {
        GameManager.instance.friends.RefreshOne(friend, FriendsDuelRefreshCallback, friend);
    }

    /// <summary>
    /// Sends "DUELOK|ownId" to the friend's signalId, then starts AcceptInvitation with the
    /// friend's id in both positions and false, the counterpart of the DUELOK handler which passes
    /// true.
    /// </summary>
    public void FriendsDuelRefreshCallback(object obj, Exception error, object userState)
    {
      
            FriendsS friend = (FriendsS)userState; ;
            SendToClient(friend.signalId, MessageType.DUELOK + "|" + GameManager.instance.playerProfil.user.userId);
            StartCoroutine(ConnectionManager.AcceptInvitation(friend.id, friend.id, false));
            friend = null;
    }

    /// <summary>
    /// An id not found in the friends list sends nothing.
    /// </summary>
    public void NotifyFriendDuelCanceled(int hostID)
    {

        FriendsS friend = GameManager.instance.friends.GetFromId(hostID);
        if (friend == null)
        {
            return;
        }
            GameManager.instance.friends.RefreshOne(friend, FriendsDuelCancelRefreshCallback,friend);

            friend = null;
    }



    public void FriendsDuelCancelRefreshCallback(object obj, Exception error, object userState)
    {

        FriendsS friend = (FriendsS)userState;
        // The message carries the friend's id; the DUELCANCEL handler does not read args[1].
        SendToClient(friend.signalId, MessageType.DUELCANCEL + "|" + friend.id);
        friend = null;
    }

    /// <summary>
    /// userState is the RequestState built in the ACCEPT and REQUEST branches; the result is
    /// forwarded to FriendManager only in "Main Menu", and the inbox is refreshed when the sender
    /// is a known friend.
    /// </summary>
    public void FriendsHubCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            RequestState id = (RequestState)userState;
            Scene scene = SceneManager.GetActiveScene();
            if (scene.name == "Main Menu")
            {
                FriendManager.instance.UpdateSOCallback(obj, error, id);
            }
            FriendsS friend = GameManager.instance.friends.GetFromId(id.id);
            if (friend != null)
            {
                GameManager.instance.inGameMessages.UpdateSO(null, null, null, false);
            }
            else
            {
                Debug.Log("Friend update callback : friend is null");
            }
            friend = null;
        }
    }
    /// <summary>
    /// Clears only the static reference; the connection is stopped in OnApplicationQuit.
    /// </summary>
    public void Dispose()
    {
        instance = null;
    }
    

    /// <summary>
    /// Names travel as text: ToString of a member is compared with the first field of each message,
    /// so renaming a member changes what matches.
    /// </summary>
    public enum MessageType
    {
        ERROR,
        CONNECTED,
        DISCONNECTED,
        ACCEPT,
        REQUEST,
        DUEL,
        DUELOK,
        DUELCANCEL,
        EMAIL,
        DUELREQUEST,
        BUSY,
        CHAT,
        CHATREQUEST,
        CHATQUIT
    };

    /// <summary>
    /// Boxed into userState so FriendsHubCallback knows the sender id and inbox message type of the
    /// request it completes.
    /// </summary>
    struct RequestState
    {
        public EmailsS.MessageType messageType;
        public int id;
    }
}
