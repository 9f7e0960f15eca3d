/*
 * Manages one real-time two-player room through the Google Play Games client and keeps it alive
 * during a fight. Matchmaking, invitation and rejoin requests go through CreateQuickGame or the
 * invitation screen with this object as listener, and the listener callbacks then fill roomData,
 * whose State and CreationMode drive everything else. Update runs HandleDisconection every frame,
 * which in the fight scene compares disconnection and last-message timestamps against
 * maxDisconnectionDelay, then tries a rejoin or shows a popup that quits to the menu. Static
 * wrappers reach the single instance to send messages, read participant ids, and start or tear
 * down the network.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using IALogic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// As a RealTimeMultiplayerListener, its On... methods are called by the Google Play Games client
/// as the room changes.
/// </summary>
public class ConnectionManager : MonoBehaviour, RealTimeMultiplayerListener {

    /// <summary>
    /// Created is the only state in which messages can be sent; Creating together with CreationMode
    /// FromDisconection also counts as being in a room for the timeout checks.
    /// </summary>
    public enum RoomConnectionState
    {
        Closed,
        Creating,
        Created,
        NetworkDisconnected,
        None
    }

    /// <summary>
    /// Decides what a successful OnRoomConnected does: FromMatchmaking and FromInvitation start the
    /// RPC layer and send the profile, FromDisconection only marks the room Created, and other
    /// modes leave State unchanged.
    /// </summary>
    public enum RoomCreationMode
    {
        FromInvitation,
        FromMatchmaking,
        FromDisconection,
        FromMatchmakingConfirm,
        None
    }

    /// <summary>
    /// Held by value in the roomData field and changed in place through roomData.X; copying it into
    /// a local would give a detached copy. Times are Time.time seconds, with 0 meaning unset.
    /// </summary>
    public struct RoomData
    {
        public RoomConnectionState State;
        public RoomCreationMode CreationMode;
        public string LocalParticipant;
        public string RemoteParticipant;
        public string RemoteGCMID;
        public uint RoomID;
        public float LastDeconectionTime;
        public float LastMessageReceivedTime;
    }

    #region Fields

    /// <summary>
    /// The first instance to wake keeps this slot; the static methods log an error and do nothing,
    /// or return false or an empty string, when it is null.
    /// </summary>
    public static ConnectionManager instance = null;
    /// <summary>
    /// Assigned only in Start when the player is already authenticated, so if sign-in happens later
    /// every room method bails out or is skipped.
    /// </summary>
    IRealTimeMultiplayerClient _gpClient;
    [SerializeField]
    public float maxDisconnectionDelay = 15.0f;
    bool _isRoomCompleted;
    bool _connected;
    event Action failedConnect; 
    public event Action playerDisconnected;
    public event Action playerFinded;
	
	/// <summary>
	/// Minimum seconds between two rejoin attempts, measured against disconnectionTimer.
	/// </summary>
	public float minDelayBetweenTwoReconnection = 2.0f;
	/// <summary>
	/// Grows by deltaTime in each Update; starting at 10, above the default 2-second gap, lets the
	/// first rejoin attempt run at once. Each attempt and QuitToScene reset it to 0.
	/// </summary>
	public float disconnectionTimer = 10.0f;

    // Disconection Handling
    public float networkTestTimer = 0;

    // Matchmaking Handling
    int _RangeLevelMatchMaking = 0;
    /// <summary>
    /// Level passed to the last JoinRandomRoom, reused by SneakySignIn when it retries matchmaking.
    /// </summary>
    int _lastPlayerLevel = 0;
    /// <summary>
    /// While set, SneakySignIn retries matchmaking after a silent sign-in; ExitRoom always clears
    /// it.
    /// </summary>
    bool _forceJoin = false;

    /// <summary>
    /// Set once an AI opponent is accepted, so a room that connects afterwards is left at once.
    /// </summary>
    bool _aiAlreadyMeet = false;

    /// <summary>
    /// Keeps WarnDisconnectionInSystemFight, which can run every frame, from opening more than one
    /// popup.
    /// </summary>
    bool _showingPopup;

    /// <summary>
    /// Static, so it outlives the component; AcceptInvitation sets it and CleanNetwork and Destroy
    /// reset it.
    /// </summary>
    static bool _friendDuel;

    #endregion Fields

    #region Properties

    public bool FriendDuel {
        get { return _friendDuel; }
    }

    public bool Connected
    {
        get { return _connected; }
    }

    public bool IsRoomCompleted
    {
        get { return _isRoomCompleted; }
    }

    #endregion Properties

    #region MonoBehaviour

    /// <summary>
    /// Later copies do not replace instance, and their OnDestroy returns early. The screen is kept
    /// awake during play.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        _connected = false;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start() {
        if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
            _gpClient = GooglePlayGames.PlayGamesPlatform.Instance.RealTime;
        }
        _isRoomCompleted = false;
        ResetRoomData();
    }

    [SerializeField]
	public ConnectionManager.RoomData roomData;
    /// <summary>
    /// Because the timer uses Time.deltaTime, it stops advancing while Time.timeScale is 0 during
    /// the disconnection popup.
    /// </summary>
    void Update() {
        disconnectionTimer += Time.deltaTime;
        HandleDisconection();
    }

    void OnDestroy() {
        // Only the registered instance tears down shared state, so destroying a duplicate leaves
        // the live manager alone.
        if(instance != this) return;
        ExitRoom();
        instance = null;
        _gpClient = null;
        failedConnect = null;
        playerDisconnected = null;
        playerFinded = null;
    }


    /// <summary>
    /// The room is marked Closed only when a client exists; without one, State keeps its value. A
    /// pending SneakySignIn retry is cancelled either way.
    /// </summary>
    public void ExitRoom() {
        _forceJoin = false;
        if(_gpClient != null) {
            _gpClient.LeaveRoom();
            roomData.State = RoomConnectionState.Closed;
        }
    }

    public void Quit() {
        ExitRoom();
        ResetRoomData();
    }

    /// <summary>
    /// Looks up the current user's spirit and hands its three jinrai slots, plus the weapon and
    /// shield currently equipped for that spirit, to PhotonGameNetwork.
    /// </summary>
    public void SetProfil() {
        UserNetwork tmpNetwork = PhotonGameNetwork.instance.playerProfil.user;
        UserSpirit _Spirit = SpiritBank.instance.GetUserSpirit(tmpNetwork);


        PhotonGameNetwork.instance.SetFighterInfo(
        _Spirit,
        SpiritBank.instance.GetSpirit(tmpNetwork),
        _Spirit.jinraiIdSlot1,
        _Spirit.jinraiIdSlot2,
        _Spirit.jinraiIdSlot3,
        GameManager.instance.userWeapons.GetCurrent(EquipmentType.Weapon, _Spirit),
        GameManager.instance.userShields.GetCurrent(EquipmentType.Shield, _Spirit)
        );
    }

    /// <summary>
    /// Leaves the room on the first pass, then waits half a second before the coroutine finishes.
    /// </summary>
    public IEnumerator CancelSearch() {
        bool canceled = false;
        while (!canceled) {
            ExitRoom();
            canceled = true;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Switches to an AI opponent: StopAllCoroutines ends coroutines running on this component,
    /// such as CancelSearch, and playerFinded is raised after onMeet.
    /// </summary>
    public void MeetIA(Action onMeet)
    {
        _aiAlreadyMeet = true;
        _forceJoin = false;
        StopAllCoroutines();
        if (onMeet != null)
        {
            onMeet();
        }
        playerFinded();
    }

    public void JoinGPInvitationRoom() {
        if(_gpClient == null) {
			Debug.LogError("ConnectionManager::JoinInvitationRoom : Google Play invalid, room creation aborted.");
			return;
		}

        // A room that is already connected is left first, so the invitation screen starts from no
        // room.
        if (_gpClient.IsRoomConnected()) {
            ExitRoom();
        }

        _forceJoin = true;

        roomData.State = RoomConnectionState.Creating;
		if(_gpClient != null) {
		    // One minimum and one maximum opponent, variant 0. CreationMode is not set here, so
		    // the mode left by the last reset or join decides how OnRoomConnected treats this
		    // room.
		    _gpClient.CreateWithInvitationScreen(1, 1, 0, this);
		}
    }

    /// <summary>
    /// Starts a fresh quick match: the room is left, the AI flag and roomData are cleared, then
    /// CreateQuickGame is called with a variant built from the player's level bucket and build
    /// number.
    /// </summary>
    void JoinRandomRoom(int playerLvl) {
        if(_gpClient == null) {
			Debug.LogError("ConnectionManager::JoinRandomRoom : Google Play invalid, room creation aborted.");
			return;
		}
        _forceJoin = true;
        ExitRoom();

        _aiAlreadyMeet = false;

        ResetRoomData();
		
		roomData.CreationMode = RoomCreationMode.FromMatchmaking;

        roomData.State = RoomConnectionState.Creating;

        // playerLvl is only stored for retries; the level used for the bucket comes from
        // ILvlCalculator.GetPlayerILvl.
        _lastPlayerLevel = playerLvl;
        // Bucket width read from the matchmaking settings; a value of 0 would make
        // GetNearestRoundLevel throw DivideByZeroException.
        _RangeLevelMatchMaking = (int)GameManager.instance.gameSettings.GetSettingFromType("MatchmakingGameSettings").GetSettingValue(MatchmakingGameSettings.SettingsRef.PlayerLevelRange.ToString());

        int _Level = ILvlCalculator.GetPlayerILvl(GameManager.instance);

        uint _FilteredLevel = (uint)GetNearestRoundLevel(_Level, _RangeLevelMatchMaking);

        // The third argument is the match variant, and only requests with equal variants are
        // paired.
        _gpClient.CreateQuickGame(1, 1, _FilteredLevel, this);
    }

    /// <summary>
    /// The host's id is used as the variant, so requests made with the same hostID land in the same
    /// quick game.
    /// </summary>
    void JoinRoomFromInvitation(uint hostID) {
        if(_gpClient == null) {
			Debug.LogError("ConnectionManager::JoinRoomFromInvitation : Google Play invalid, room creation aborted.");
			return;
		}

        _forceJoin = true;
        ExitRoom();

        _aiAlreadyMeet = false;

        ResetRoomData();

        roomData.CreationMode = RoomCreationMode.FromInvitation;

        roomData.State = RoomConnectionState.Creating;

        _gpClient.CreateQuickGame(1, 1, hostID, this);
    }

    /// <summary>
    /// Rejoin used after a disconnection: RoomID serves as the variant, State becomes Creating, and
    /// CreationMode stays FromDisconection as TryToReconnectToDisconnectedRoom set it.
    /// </summary>
    void JoinSpecificRoom(uint RoomID) {
        if(_gpClient == null) {
			Debug.LogError("ConnectionManager::JoinSpecificRoom : Google Play invalid, room creation aborted.");
			return;
		}

        ExitRoom();

        roomData.State = RoomConnectionState.Creating;
        Debug.LogError("ConnectionManager::JoinSpecificRoom : Join Room ID = " + RoomID);
        _gpClient.CreateQuickGame(1, 1, RoomID, this);
    }

    #endregion MonoBehaviour

    private void OnLevelWasLoaded(int level) {
    }

    #region RealTimeMultiplayerListener

    public void OnRoomSetupProgress(float percent) {
    }

    public void OnRoomConnected(bool success) {
        if(_gpClient == null) {
            return;
        }
        Debug.Log("****OnRoomConnected***** : " + success);

        // If an AI match was accepted while this room was being set up, the room is left and reset
        // instead of used.
        if (_aiAlreadyMeet)
        {
            Debug.Log("ConnectionManager::OnRoomConnected : AI Already met");
            ExitRoom();
            ResetRoomData();
            return;
        }

        if (success) {
            roomData.LocalParticipant = GetMyParticipantId();

            List<Participant> Participants = _gpClient.GetConnectedParticipants();
            if (Participants.Count >= 2) {
                // The remote id is whichever of the first two participants is not the local one;
                // with fewer than two, RemoteParticipant keeps its previous value.
                roomData.RemoteParticipant = (Participants[0].ParticipantId == roomData.LocalParticipant) ? Participants[1].ParticipantId : Participants[0].ParticipantId;
            }

            if (roomData.CreationMode == RoomCreationMode.FromMatchmaking || roomData.CreationMode == RoomCreationMode.FromInvitation) {
                if(PhotonGameNetwork.instance != null) {
                    // InitRPC runs before State becomes Created and SendProfil after it, because
                    // SendMessageToAll refuses to send unless State is Created.
                    PhotonGameNetwork.instance.InitRPC();
                }
                roomData.State = RoomConnectionState.Created;
                if(PhotonGameNetwork.instance != null) {
                    PhotonGameNetwork.instance.SendProfil();
                }

            } else if (roomData.CreationMode == RoomCreationMode.FromDisconection) {
                roomData.State = RoomConnectionState.Created;
            }
            // A successful connection clears the pending disconnection timestamp, so
            // HandleDisconection stops rejoining and stops the timeout.
            roomData.LastDeconectionTime = 0;
        } else if(roomData.State != RoomConnectionState.Closed) {
            if(roomData.CreationMode == RoomCreationMode.FromMatchmaking || roomData.CreationMode == RoomCreationMode.FromInvitation) {
                // In the matchmaking scene with a signed-in player, a silent Authenticate calls
                // SneakySignIn, which retries only if _forceJoin is still set; in other cases the
                // retry is cancelled.
                if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() && SceneManager.GetActiveScene().name == "Phase0")
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(SneakySignIn, true);
                }
                else
                {
                    _forceJoin = false;
                }
            }

            if (failedConnect != null)
            {
                failedConnect();
            }
            _connected = false;
            roomData.State = RoomConnectionState.Closed;
            // A failed rejoin during a fight abandons the match and returns to matchmaking.
            bool _IsInFight = SceneManager.GetActiveScene().name == "SystemFight";
            if (roomData.CreationMode == RoomCreationMode.FromDisconection && _IsInFight) {
                QuitToMachmaking();
            }
        }
    }

    /// <summary>
    /// In Phase0 and Phase4 a departure ends the room at once; in any other scene only the time is
    /// recorded, so HandleDisconection can try to rejoin or time out after maxDisconnectionDelay.
    /// </summary>
    public void OnParticipantLeft(Participant participant) {
        _isRoomCompleted = true;
        if (SceneManager.GetActiveScene().name != "Phase0" && SceneManager.GetActiveScene().name != "Phase4")
        {
            roomData.LastDeconectionTime = Time.time;
        }
        else
        {
            if(playerDisconnected != null)
            {
                playerDisconnected();
            }
            ExitRoom();
        }
    }

    public void OnPeersConnected(string[] participantIds) {
    }

    /// <summary>
    /// Same rule as OnParticipantLeft, applied when peers drop.
    /// </summary>
    public void OnPeersDisconnected(string[] participantIds) {
        _isRoomCompleted = true;
        if (SceneManager.GetActiveScene().name != "Phase0" && SceneManager.GetActiveScene().name != "Phase4")
            roomData.LastDeconectionTime = Time.time;
        else
        {
            if (playerDisconnected != null)
            {
                playerDisconnected();
            }
            ExitRoom();
        }

    }

    /// <summary>
    /// Only a room that was fully Created gets a timestamp, which gives HandleDisconection a
    /// starting point for the timeout.
    /// </summary>
    public void OnLeftRoom() {
        if (roomData.State == RoomConnectionState.Created) {
            roomData.LastDeconectionTime = Time.time;
        }
    }

    /// <summary>
    /// Every message goes to a new NetworkRPC whatever the state, but only a Created room refreshes
    /// the silence timer.
    /// </summary>
    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data) {
        if(roomData.State == RoomConnectionState.Created) {
            roomData.LastMessageReceivedTime = Time.time;
        }
        new NetworkRPC().HandleMessage(data);
    }

    #endregion

    #region Disconection Handling

    /// <summary>
    /// Example with the defaults: a peer drops at Time.time 100. While the room is still Created
    /// and 2 seconds have passed since the last attempt, a silent sign-in and rejoin is tried, and
    /// once Time.time passes 115 the popup opens.
    /// </summary>
    public void HandleDisconection() {
        if(_gpClient == null) {
            return;
        }
        string _CurrentScene = SceneManager.GetActiveScene().name;
        bool _IsInRoom = roomData.State == RoomConnectionState.Created;
        // A rejoin in progress still counts as being in a room, so the timeout keeps running while
        // reconnecting.
        _IsInRoom = _IsInRoom || (roomData.CreationMode == RoomCreationMode.FromDisconection && roomData.State == RoomConnectionState.Creating);
        // In Phase4 a Created room only gets the periodic network test, never the timeout.
        if (roomData.State == RoomConnectionState.Created && _CurrentScene == "Phase4")
        {
            NetworkTest();
        }
        else
        {
            if (_CurrentScene == "SystemFight")
            {

                if (_IsInRoom)
                {
                    NetworkTest();
                    // Either a recorded disconnection or a silence longer than
                    // maxDisconnectionDelay ends the fight; a zero timestamp means nothing was
                    // recorded and is ignored.
                    bool _IsLocalDisconection = roomData.LastDeconectionTime > 0 && Time.time - roomData.LastDeconectionTime > maxDisconnectionDelay;
                    _IsLocalDisconection = _IsLocalDisconection || (roomData.LastMessageReceivedTime > 0 && Time.time - roomData.LastMessageReceivedTime > maxDisconnectionDelay);

                    if (_IsLocalDisconection)
                    {
                        WarnDisconnectionInSystemFight();
                        return;
                    }

                    if (roomData.LastDeconectionTime > 0)
                    {
                        TryToReconnectToDisconnectedRoom();
                    }
                }
                else
                {
                    if (roomData.State == RoomConnectionState.NetworkDisconnected)
                    {
                        WarnDisconnectionInSystemFight();
                    }
                }
            }
        }
    }

    /// <summary>
    /// forced skips the time gap but not the requirement that State is Created. Setting
    /// CreationMode before Authenticate makes the later OnRoomConnected treat the result as a
    /// rejoin.
    /// </summary>
    public void TryToReconnectToDisconnectedRoom(bool forced = false) {
        if (roomData.State == RoomConnectionState.Created) {
            if (forced || disconnectionTimer > minDelayBetweenTwoReconnection) {
                disconnectionTimer = 0;
                roomData.CreationMode = RoomCreationMode.FromDisconection;
                GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(OnAuthenticateDisconnect, true);
            }
        }
    }

    /// <summary>
    /// On failure State is still Created, so HandleDisconection tries again once the minimum delay
    /// has passed.
    /// </summary>
    void OnAuthenticateDisconnect(bool success) {
        if (success) {
            JoinSpecificRoom(roomData.RoomID);
        }
    }

    /// <summary>
    /// Logs the exception message from sending a signal; null means it went through.
    /// </summary>
    void OnDisconectionGCMSignalSent(Exception ex) {
		if(ex != null) {
			Debug.LogError("ConnectionManager::OnDisconectionGCMSignalSent : Exception caught = " + ex.Message);
		}
	}
    #endregion

    #region NetworkChecking
    /// <summary>
    /// Adds up frame time and sends a test message through PhotonGameNetwork each time 8 seconds
    /// have built up; the timer resets to 0, so any time beyond 8 is dropped.
    /// </summary>
    void NetworkTest() {
        networkTestTimer += Time.deltaTime;
        if (networkTestTimer >= 8.0f && PhotonGameNetwork.instance != null) {
            networkTestTimer = 0;
            PhotonGameNetwork.instance.SendTest();
        }
    }
    #endregion

    /// <summary>
    /// Freezes the game with timeScale 0, which also stops Time.time, so the disconnection
    /// timestamps stop aging while the popup is open.
    /// </summary>
    void WarnDisconnectionInSystemFight()
    {
        if (_showingPopup)
        {
            return;
        }
        Time.timeScale = 0;
        PopUpInfo _PopUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.PlayerDisconnected, string.Empty, string.Empty, "WebServiceCanvas") as PopUpInfo;
        _PopUp.SetCloseCallBack(PopUpDisconnectionCallback);
        _showingPopup = true;
    }

    /// <summary>
    /// playerDisconnected is raised before QuitToScene, because that teardown destroys this
    /// component and OnDestroy clears the events.
    /// </summary>
    void PopUpDisconnectionCallback()
    {
        Time.timeScale = 1;
        if (playerDisconnected != null)
        {
            playerDisconnected();
        }
        _showingPopup = false;
        QuitToScene("Main Menu");
    }

    List<Participant> GetAllPlayers() {
        return _gpClient.GetConnectedParticipants();
    }

    /// <summary>
    /// Throws NullReferenceException if _gpClient is null; OnRoomConnected checks the client before
    /// calling it.
    /// </summary>
    string GetMyParticipantId() {
        return _gpClient.GetSelf().ParticipantId;
    }

    /// <summary>
    /// Rounds to the nearest multiple of _Range, with ties rounding down, then adds the build
    /// number. Range 10: level 23 gives index 3, which is not above 5, so 20; level 25 also gives
    /// 20; level 27 gives 27 - 7 + 10 = 30. With build 4, these become 24 and 34.
    /// </summary>
    int GetNearestRoundLevel(int _Level, int _Range)
    {
        int _Index = _Level % _Range;
        int _ReturnLevel = 0;
        if (_Index <= (_Range/2))
        {
            _ReturnLevel = _Level - _Index;
        }
        else
        {
            _ReturnLevel = _Level - _Index + _Range;
        }
        // Adding the build number puts players on different builds into different variants.
        _ReturnLevel += GetUnicApplicationNumber();
        return _ReturnLevel;
    }

    /// <summary>
    /// Parses Application.version as a whole integer; a dotted version such as 1.2 fails to parse
    /// and gives 0.
    /// </summary>
    public static int GetUnicApplicationNumber()
    {
		int _Version = 0;
		int.TryParse(Application.version, out _Version);
        return _Version;
    }

    /// <summary>
    /// Destroys each fight singleton that exists and nulls its static reference, so later null
    /// checks see it as gone.
    /// </summary>
    public void RageQuitCleanUp()
    {
        if (FighterManager.instance != null)
        {
            GameObject.Destroy(FighterManager.instance.gameObject);
            FighterManager.instance = null;
        }
        if (FightSystemMusic.instance != null)
        {
            Destroy(FightSystemMusic.instance.gameObject);
            FightSystemMusic.instance = null;
        }
        if (Player2Mgr.instance != null)
        {
            GameObject.Destroy(Player2Mgr.instance.gameObject);
            Player2Mgr.instance = null;
        }
        if (BaseBot.baseInstance != null)
        {
            GameObject.Destroy(BaseBot.baseInstance.gameObject);
            BaseBot.baseInstance = null;
        }
    }

    void QuitToMachmaking() {
		QuitToScene("Phase0");
    }

    /// <summary>
    /// The room is left and reset, the fight objects and this manager are destroyed, then the scene
    /// loads; GameObject.Destroy takes effect at the end of the frame, so LoadScene still runs.
    /// </summary>
    void QuitToScene(string sceneName) {
        disconnectionTimer = 0;
        ExitRoom();
        ResetRoomData();
        RageQuitCleanUp();
        Destroy();
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Callback for a silent sign-in; the success flag is ignored, matchmaking is retried only
    /// while _forceJoin is set, and the flag is then cleared.
    /// </summary>
    void SneakySignIn(bool _Success)
    {
        if (_forceJoin)
        {
            JoinRandomRoom(_lastPlayerLevel);
            _forceJoin = false;
        }
    }

    /// <summary>
    /// Sets every RoomData field back to unset: Closed, no mode, empty ids, and 0 for RoomID and
    /// both timestamps.
    /// </summary>
    void ResetRoomData() {
        roomData.State = RoomConnectionState.Closed;
        roomData.CreationMode = RoomCreationMode.None;
        roomData.RemoteParticipant = string.Empty;
        roomData.LocalParticipant = string.Empty;
        roomData.RemoteGCMID = string.Empty;
        roomData.RoomID = 0;
        roomData.LastDeconectionTime = 0;
        roomData.LastMessageReceivedTime = 0;
    }

    // STATIC API
    public static void TrySneakySignIn(Action<bool> callback) {
        // Re-authenticates silently only a player who is already signed in; otherwise callback is
        // never called.
        if(GooglePlayGames.PlayGamesPlatform.Instance != null && GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(callback, true);
        }
    }


    public static void SignalDisconection(bool sendGCMMessageToPeer = false) {
        ConnectionManager _CM = ConnectionManager.instance;

        if(_CM == null) {
            Debug.LogError("ConnectionManager::SignalDisconection : Instance of connection manager is null.");
            return;
        }

        // The timestamp is set before the quit, although QuitToScene resets roomData right after.
        _CM.roomData.LastDeconectionTime = Time.time;

        _CM.QuitToMachmaking();
    }

    /// <summary>
    /// Acts only during a fight and only while in a room, using the same in-room test as
    /// HandleDisconection.
    /// </summary>
    public static void OnGCMSignal() {
		ConnectionManager _CM = ConnectionManager.instance;
		
		if(_CM == null) {
			Debug.LogError("ConnectionManager::OnGCMSignal : Instance of connection manager is null.");
			return;
		}

		if(SceneManager.GetActiveScene().name != "SystemFight") {
			Debug.LogError("ConnectionManager::OnGCMSignal : Impossible to send GCM signal outside of the SystemFight Scene.");
			return;
		}
        bool _IsInRoom = _CM.roomData.State == RoomConnectionState.Created;
        _IsInRoom = _IsInRoom || (_CM.roomData.CreationMode == RoomCreationMode.FromDisconection && _CM.roomData.State == RoomConnectionState.Creating);
        if (_IsInRoom) {
			SignalDisconection();
		}
	}
	
    public static string GetRemoteParticipant() {

        if(instance == null) {
            Debug.LogError("ConnectionManager::GetRemoteParticipant : Instance of connection manager is null.");
            return string.Empty;
        }

        return instance.roomData.RemoteParticipant;
    }

    public static string GetLocalParticipant() {

        if(instance == null) {
            Debug.LogError("ConnectionManager::GetLocalParticipant : Instance of connection manager is null.");
            return string.Empty;
        }

        return instance.roomData.LocalParticipant;
    }

    /// <summary>
    /// Returns false without sending unless the room is Created and a client exists; true only
    /// means the data was handed to the client.
    /// </summary>
    public static bool SendMessageToAll(bool useTCP, byte[] data) {

        ConnectionManager _CM = instance;

        if(_CM == null) {
            Debug.LogError("ConnectionManager::SendMessageToAll : Instance of connection manager is null.");
            return false;
        }

        if(_CM.roomData.State != RoomConnectionState.Created || _CM._gpClient == null)
        {
            Debug.LogError("ConnectionManager::SendMessageToAll : Can not send message if the room is not created or if the user is not connected to play services.");
            return false;
        }

        _CM._gpClient.SendMessageToAll(useTCP, data);
        return true;
    }

    /// <summary>
    /// Same checks as SendMessageToAll, but the data goes to one participant id.
    /// </summary>
    public static bool SendMessage(bool useTCP, string participantID, byte[] data) {

        ConnectionManager _CM = instance;

        if(_CM == null) {
            Debug.LogError("ConnectionManager::SendMessage : Instance of connection manager is null.");
            return false;
        }

        if(_CM.roomData.State != RoomConnectionState.Created || _CM._gpClient == null)
        {
            Debug.LogError("ConnectionManager::SendMessage : Can not send message if the room is not created or if the user is not connected to play services.");
            return false;
        }

        _CM._gpClient.SendMessage(useTCP, participantID, data);
        return true;
    }

    public static void StartMatchmaking(int playerLevel) {
        ConnectionManager _CM = instance;

        if(_CM == null) {
            Debug.LogError("ConnectionManager::StartMatchmaking : Instance of connection manager is null.");
            return;
        }

        _CM.JoinRandomRoom(playerLevel);
    }

    public static void StartRoomFromInvitation(uint hostID)
    {
        ConnectionManager _CM = instance;

        if (_CM == null)
        {
            Debug.LogError("ConnectionManager::StartRoomFromInvitation : Instance of connection manager is null.");
            return;
        }

        _CM.JoinRoomFromInvitation(hostID);
    }

    /// <summary>
    /// Only Created counts, so a rejoin still in Creating reports false.
    /// </summary>
    public static bool IsRoomConnected() {
        if (instance == null) {
            Debug.LogError("ConnectionManager::IsRoomConnected : Instance of connection manager is null.");
            return false;
        }
        return instance.roomData.State == RoomConnectionState.Created;
    }

    public static void SetRemoteGCMID(string gcmID) {

        if(instance == null) {
            Debug.LogError("ConnectionManager::SetRemoteGCMID : Instance of connection manager is null.");
            return;
        }

        instance.roomData.RemoteGCMID = gcmID;
    }

    /// <summary>
    /// Leaves and resets the room, clears the RPC layer if present and ends any friend duel, but
    /// unlike Destroy keeps this manager alive.
    /// </summary>
    public static void CleanNetwork() {
        ConnectionManager _CM = instance;

        if(_CM == null) {
            Debug.LogError("ConnectionManager::CleanNetwork : Instance of connection manager is null.");
            return;
        }

        _CM.ExitRoom();
        _CM.ResetRoomData();
        if(PhotonGameNetwork.instance != null) {
            PhotonGameNetwork.instance.CleanUpRPC();
        }

        _friendDuel = false;
    }

    public static IEnumerator AcceptInvitation(int hostID, int friendID = -1, bool ownRequest = false)
    {
        string CurrentScene = SceneManager.GetActiveScene().name;

        // A friend id that is not found only logs.
        FriendsS friend = GameManager.instance.friends.GetFromId(friendID);
        if(friend != null)
        {
            // An incoming invitation from a friend marked offline only shows an information popup.
            if (!ownRequest && !friend.isConnected)
            {
                PopUpInfo _PopUp = PopUpManager.Instance.Show(
                    PopUpManager.PopUpType.Information,
                    TranslationManager.GetTranslationStatic("FriendNotConnected", "Errors"),
                    TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"),
                    string.Empty) as PopUpInfo;
            }
            else
            {
                    if (ownRequest && CurrentScene != "Main Menu") {
                        // Our own request made away from the main menu answers the friend with a
                        // BUSY message that carries our user id.
                        HubClient.instance.SendToClient(friend.signalId, HubClient.MessageType.BUSY + "|" + GameManager.instance.playerProfil.user.userId);
                    } else {
                        if (CurrentScene == "Main Menu") {
                            // opponentBusy is read after the 1.5-second wait, so a busy flag set
                            // in the meantime stops the arena from opening; the flag is cleared
                            // afterwards either way.
                            yield return new WaitForSeconds(1.5f);
                            _friendDuel = true;

                            if (HubClient.instance.opponentBusy == false)
                            {
                                MenusNavigator.ChangeStateForceSync(MenuHolder.Menus.Arena);
                                PhasePre0Manager.OpenFromInvitation(hostID, friendID);
                            }

                            HubClient.instance.opponentBusy = false;
                        }
                    }
            }

        }else
        {
            Debug.Log("Bad accept invitation");
        }
        yield return null;
    }


    public static void CancelInvitationProcedure()
    {
        string _Scene = SceneManager.GetActiveScene().name;

        // From Phase0, or while loading into it, returns to the main menu and opens the Arena menu
        // once loaded; on the Arena menu itself, it reopens the usual pre-phase view.
        if (_Scene == "Phase0" || SmoothSceneLoader.GetTargetScene() == "Phase0")
        {
            SceneLoader.LoadSceneStatic("Main Menu", (object userState) => {
                MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Arena);
            });
        }
        else if (_Scene == "Main Menu" && MenusNavigator.GetCurrentStateStatic() == MenuHolder.Menus.Arena)
        {
            PhasePre0Manager.OpenAsUsual();
        }
    }
	
	/// <summary>
	/// Cleans up the RPC layer and drops its instance, then destroys this manager's object, whose
	/// OnDestroy leaves the room and clears instance.
	/// </summary>
	public static void Destroy() {
		ConnectionManager _CM = instance;

		if(PhotonGameNetwork.instance != null) {
            PhotonGameNetwork.instance.CleanUpRPC();
            PhotonGameNetwork.instance = null;
        }

		GameObject.Destroy(_CM.gameObject);

        _friendDuel = false;
    }
}
