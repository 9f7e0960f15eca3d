/*
 * Runs the opponent search screen before a fight. Start subscribes to the connection manager's
 * opponent-found and disconnect events. StartSearchOpponent chooses between a boss event bot, a
 * scheduled AI event, random matchmaking, a friend invitation and a tutorial bot. Update runs
 * three countdowns that use -1 as their idle value: an AI fallback that calls MeetIA, a ready lock
 * that marks the local player ready, and a friend join limit that returns to the menu. SetReady
 * counts ready signals and, at two, shows the versus screen and switches to the fight scene, while
 * DestroyAll tears down the objects that persist across scenes.
 */
using IALogic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class Phase0Manager : MonoBehaviour {
	
	// ========== PROPERTIES ==========

	[Header("Common Properties")]
	public PlayerProfil playerProfile;
	public GameObject eventSystem;

	private PopUpInfo loadPopUp;

	public GameObject iaEasyPrefab;
	public GameObject iaTutoPrefab;
	public float offlineAITimeOut = 5.0f;
	public float onlineAITimeOut = 30.0f;

	/// <summary>
	/// Seconds left before falling back to an AI opponent. Only positive values count down.
	/// </summary>
	private float _lauchIATimeout;

	public static Phase0Manager instance = null;

	/// <summary>
	/// Number of ready signals. Each SetReady call adds or removes one.
	/// </summary>
	private int _readyCount;

	public Button backButton;


	[Header("Searching")]
	public int readyLockTimeout;
	/// <summary>
	/// Seconds left before the local player is marked ready automatically after an opponent is
	/// found.
	/// </summary>
	private float _readyCurrentLockTimeout;

	[Header("Friend Timeout")]
	public int friendJoinTimeout = 30;
	public Image timeoutBar;
	/// <summary>
	/// Seconds left for an invited friend to join. This counts down while the timeout bar's parent
	/// is shown.
	/// </summary>
	private float _currentFriendJoinTimeout;


	// ========== FIGHT TRANSITION ==========

	[Header("Versus")]
	public GameObject versus;
	public float waitTimeFight = 3f;

	[Header("BossEvent")]
	public GameObject darkSpiritCanvasGO;
	public Image darkSpiritSkin;

	public bool IsIA
	{
		get { return _isIA; }
	}

	private bool _isIA;


	// ========== BEHAVIOUR ==========
	void Awake()
	{
		instance = this;
		// -1 keeps all three countdowns idle until a search or an opponent event sets them.
		_lauchIATimeout = -1;
		_readyCurrentLockTimeout = -1.0f;
		_currentFriendJoinTimeout = -1.0f;
	}

	// ========== FIRST FUNCTIONS ==========
	IEnumerator Start()
	{
		ConnectionManager.instance.playerDisconnected += OnOpponentDisconnected;
		ConnectionManager.instance.playerFinded += OnOpponentFinded;

		// The back button stays disabled while a tutorial is running.
		backButton.interactable = !TutorialManager.IsPresent;

		yield return new WaitForEndOfFrame();
	}


	// ========== BEHAVIOUR ==========
	void Update()
	{
		if(_lauchIATimeout > 0)
		{
			_lauchIATimeout -= Time.deltaTime;

			// The timer is reset to -1 before MeetIA is called, so the fallback fires only once.
			if(_lauchIATimeout <= 0) {
				_lauchIATimeout = -1;
				ConnectionManager.instance.MeetIA(OnIAMeeted);
			}
		}
		if(_readyCurrentLockTimeout > 0 && _readyCurrentLockTimeout != -1.0f)
		{
			_readyCurrentLockTimeout -= Time.deltaTime;

			if(_readyCurrentLockTimeout <= 0.0f) {
				_readyCurrentLockTimeout = -1.0f;
				// When the lock expires, the local player is marked ready and the other side is
				// told over the network.
				SetReady (true, Player.Player1);
				PhotonGameNetwork.instance.SendReadyChanged (true, false);
			}
		}

		// This countdown runs on whether the bar is visible, not on the stored value, so hiding
		// the bar is what stops it.
		if(timeoutBar.transform.parent.gameObject.activeSelf)
		{
			_currentFriendJoinTimeout -= Time.deltaTime;
			// The bar fills to the share of time remaining: with 15 of 30 seconds left it is half
			// full.
			timeoutBar.fillAmount = _currentFriendJoinTimeout / friendJoinTimeout;

			if(_currentFriendJoinTimeout <= 0) {
				_currentFriendJoinTimeout = -1;
                timeoutBar.transform.parent.gameObject.SetActive (false);
				// On expiry the search is torn down and the player returns to the arena menu, gets
				// one energy point back and sees an information pop-up.
				DestroyAll ();
                SceneLoader.LoadSceneStatic("Main Menu", delegate
                {
                    PhasePre0Manager.P4AskArena = true;
                    MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Arena);
					EnergyMgr.instance.AddEnergy (1, null); 
                    PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("FriendTimeoutMessage", "PopUpFriendTimeout"), TranslationManager.GetTranslationStatic("FriendTimeoutTitle", "PopUpFriendTimeout"), string.Empty, null, null);
                }, 0.1f, null);
			}
		}
	}


	/// <summary>
	/// Destroys the opponent holder and the bot, which persist across scenes, and clears their
	/// static references. It then unsubscribes from the connection manager before destroying it.
	/// </summary>
	public void DestroyAll()
	{
		GameManager.instance.destroyAfterLoad = true;
		if(Player2Mgr.instance != null) {
			Destroy(Player2Mgr.instance.gameObject);
			Player2Mgr.instance = null;
		}		
		if(BaseBot.baseInstance != null) {
			Destroy(BaseBot.baseInstance.gameObject);
			BaseBot.baseInstance = null;
		}
        ConnectionManager.instance.playerFinded -= OnOpponentFinded;
        ConnectionManager.instance.playerDisconnected -= OnOpponentDisconnected;
        ConnectionManager.Destroy ();
	}

	/// <summary>
	/// Runs when the AI fallback is accepted: flags the match as AI and leaves the connection. It
	/// starts the bot with the tutorial's AI id when the tutorial asks for a specific AI, and
	/// otherwise with a profile from the AI display rules.
	/// </summary>
	public void OnIAMeeted()
	{
		_isIA = true;
		ConnectionManager.instance.Quit ();
		if(TutorialManager.TutorialQuestion("NeedSpecificAI") && BaseBot.baseInstance != null) {
			BaseBot.baseInstance.StartBot((int)TutorialManager.TutorialGetValue("GetAI"), null);
		}else {
			IADisplayRule iaDisplayRule = GameManager.instance.iaDisplayRules.GetIAProfil();
			BaseBot.baseInstance.StartBot(iaDisplayRule.iaProfilId, iaDisplayRule);
		}
	}

	/// <summary>
	/// A positive bossEventID starts a boss event bot. A negative hostID starts a scheduled AI
	/// fight when the stored IAEventFight counter is zero or below, and random matchmaking with an
	/// online AI fallback otherwise. A non-negative hostID joins that friend's room. During a
	/// tutorial only the offline AI fallback is armed.
	/// </summary>
	public void StartSearchOpponent(int hostID = -1, int bossEventID = -1)
	{
		bool isTuto = TutorialManager.TutorialQuestion ("NeedSpecificAI");

        if (!isTuto)
        {
            if (bossEventID > 0)
            {
                BossEvent currentBossEvent = GameManager.instance.bossEvents.GetFromId(bossEventID);
                // If the boss event or its rule is not found, this branch starts no search.
                if (currentBossEvent != null)
                {
                    GameMode.FightMode = GameMode.Mode.BossEvent;
                    BossEventRuleComponent rules = BaseBot.baseInstance.gameObject.AddComponent<BossEventRuleComponent>();
                    BossEventRule rule = GameManager.instance.bossEventRules.GetFromId(currentBossEvent.eventTypeId);
                    if (rule != null)
                    {
                        rules.Setup(rule.GetBossEventRule());
                        BaseBot.baseInstance.StartBot(GameManager.instance.bossEvents.GetAIProfil(), null);
                        ConnectionManager.instance.MeetIA(null);
                        TutorialAsker.LaunchTutorial(TutorialAsker.Triggers.SpiritSelect);
                        Debug.Log("<color=lime>IAEvent triggered. " + currentBossEvent.name + " finded.</color>");
                    }
                }
            }
            else if (hostID < 0)
            {
                bool isEventFight = false;

                if (PlayerPrefs.HasKey("IAEventFight") && PlayerPrefs.GetInt("IAEventFight") <= 0)
                {
                    GameMode.FightMode = GameMode.Mode.Arena;
                    IADisplayRule currentIADisplayRule = GameManager.instance.iaBossDisplayRules.GetIAProfil();
                    if (currentIADisplayRule != null)
                    {
                        BTProfil iaBTProfil = BaseBot.baseInstance.profils.GetFromId(currentIADisplayRule.iaProfilId);
                        Spirit iaSpirit = GameManager.instance.spirits.GetFromId((int)iaBTProfil.spiritId.GetValue());
                        if (iaSpirit != null)
                        {
                            // An empty skin name is passed for the dark spirit's sprite.
                            darkSpiritSkin.sprite = iaSpirit.GetSkin(string.Empty);
                        }
                        darkSpiritCanvasGO.SetActive(true);
                        BaseBot.baseInstance.StartBot(currentIADisplayRule.iaProfilId, currentIADisplayRule);
                        isEventFight = true;
                        ConnectionManager.instance.MeetIA(null);
                        TutorialAsker.LaunchTutorial(TutorialAsker.Triggers.SpiritSelect);
                        Debug.Log("<color=lime>IAEvent triggered. " + currentIADisplayRule.name + " finded.</color>");
                    }
                }
                else
                {
                    Debug.Log("<color=lime>Fight number before IAEvent : " + PlayerPrefs.GetInt("IAEventFight") + ".</color>");
                }

                if (!isEventFight)
                {
                    GameMode.FightMode = GameMode.Mode.Arena;
                    // Matchmaking uses the player's level, and the AI fallback is armed in case
                    // nobody is found in time.
                    ConnectionManager.StartMatchmaking(playerProfile.user.level.Level);
                    _lauchIATimeout = onlineAITimeOut;
                }
            }
            else
            {
                GameMode.FightMode = GameMode.Mode.Arena;
                ConnectionManager.StartRoomFromInvitation((uint)hostID);
                _currentFriendJoinTimeout = friendJoinTimeout;
                timeoutBar.transform.parent.gameObject.SetActive(true);
                // Zero keeps the AI fallback idle, since Update only counts down positive values;
                // the friend limit applies instead.
                _lauchIATimeout = 0;
            }

            // Stored so OnOpponentDisconnected can reopen the same invitation.
            Player2Mgr.instance.hostID = hostID;
        }
        else if(isTuto)
        {
			_lauchIATimeout = offlineAITimeOut;
		}
	}

	public void HideLoading()
	{
		if(loadPopUp != null)
		{
			loadPopUp.Hide();
		}
	}

	public void SwitchToFight()
	{
		// Resets partyTry before the scene change. The callback starts the intro and the bot
		// behaviours once the fight scene has loaded.
		playerProfile.user.partyTry = 0;

		SmoothSceneLoader.SwitchToScene("SystemFight", delegate
		{
			FightSystemUI.instance.LaunchIntro();

			BaseBot.baseInstance.StartBehaviour();
			
			if (MainBot.mainInstance != null)
			{
				MainBot.mainInstance.StartBehaviour();
			}
		}, 0f, null);
	}

	/// <summary>
	/// Same return path as the friend timeout, but without the pop-up.
	/// </summary>
	public void ReturnArena()
	{
		DestroyAll ();

		SceneLoader.LoadSceneStatic("Main Menu", delegate
        {
            PhasePre0Manager.P4AskArena = true;
            MenusNavigator.ChangeStateStatic(MenuHolder.Menus.Arena);
			EnergyMgr.instance.AddEnergy (1, null); 
        }, 0.1f, null);
	}

	public void SetReady(bool ready, Player player)
	{
		if (ready) {
			_readyCount++;
		}
		else{
			_readyCount--;
		}

		// At two ready signals the lock countdown stops, the versus screen appears and
		// SwitchToFight runs after waitTimeFight seconds. Invoke finds the method by its name, so
		// renaming SwitchToFight breaks this call.
		if (_readyCount >= 2) {
			_readyCurrentLockTimeout = -1.0f;
			versus.SetActive (true);
			Invoke ("SwitchToFight", waitTimeFight);
		}
	}

	private void OnOpponentDisconnected ()
	{
		// Ignored outside the Phase0 scene. Otherwise readiness is reset and the search restarts:
		// a positive hostID reopens the friend room with the bar shown, and any other value
		// restarts matchmaking with the AI fallback.
		if (SceneManager.GetActiveScene ().name == "Phase0") {
			Player2Mgr.instance.HideAnimation ();
			_readyCurrentLockTimeout = -1.0f;
			_readyCount = 0;

			if(Player2Mgr.instance.hostID > 0) {
				timeoutBar.transform.parent.gameObject.SetActive(true);
				ConnectionManager.StartRoomFromInvitation ((uint)Player2Mgr.instance.hostID);
				backButton.interactable = true;
			} else {
				ConnectionManager.StartMatchmaking (playerProfile.user.level.Level);
				_lauchIATimeout = onlineAITimeOut;
				backButton.interactable = true;
			}
		}
	}

	/// <summary>
	/// Cancels the AI fallback, hides the friend bar to stop its countdown, disables the back
	/// button and starts the ready lock from readyLockTimeout.
	/// </summary>
	public void OnOpponentFinded ()
	{
		SoundManager.PlayFX (SoundManager.FXSound.OpponentFound, false, false, false);
		backButton.interactable = false;
		_readyCurrentLockTimeout = readyLockTimeout;
		_lauchIATimeout = -1;
		timeoutBar.transform.parent.gameObject.SetActive (false);
	}

    private void OnDestroy()
    {
        // The connection manager may already be gone, since DestroyAll destroys it.
        if (ConnectionManager.instance != null)
        {
            ConnectionManager.instance.playerFinded -= OnOpponentFinded;
            ConnectionManager.instance.playerDisconnected -= OnOpponentDisconnected;
        }

        instance = null;
        playerProfile = null;
        eventSystem = null;

        loadPopUp = null;

        iaEasyPrefab = null;
        iaTutoPrefab = null;
        
        backButton = null;
        timeoutBar = null;
        darkSpiritSkin = null;
        versus = null;
        darkSpiritCanvasGO = null;
	}

}
