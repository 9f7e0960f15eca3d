/*
 * Carries a two-player fight over Photon RPCs, or to a local bot when one is running. Send methods
 * either call the bot, call the matching Receive method directly (IA true, id 0) or send an RPC to
 * the other player. Symbols, symbol fights with stats and draw gestures get numbered GameMessage
 * records. UpdateAcknowledge resends any unacknowledged record, and the receiver drops ids it has
 * seen and answers each with ReceiveAck, which marks the record acked. A single instance persists
 * across scenes; InitRPC and CleanUpRPC reset the bookkeeping.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

public class PhotonGameNetwork : MonoBehaviour {

	public static PhotonGameNetwork instance;

	public PlayerProfil playerProfil = null;

	FighterInfo _fighterInfo;

	FighterInfo _opponentFighterInfo;
	public FighterInfo OpponentFighterInfo { get { return _opponentFighterInfo; } }
	public FighterInfo FighterInfo { get { return _fighterInfo; } }

	public float timeout;

	/// <summary>
	/// A sent message kept for resending until acknowledged; time counts toward the resend
	/// threshold _ttl.
	/// </summary>
	public class GameMessage
	{
		public int id;
		public string method;
		public byte[] param;
		public float time;

		bool acked;
		public bool Acked
		{
			get { return acked; }
			// Acknowledging drops the payload, since an acked message is no longer resent; the
			// record itself stays in sentMessage.
			set { acked = value; param = null; }
		}

		public GameMessage(string method, byte[] param)
		{
			this.method = method;
			this.param = param;
			// Ids come from one static counter shared by all messages, starting at 0 and reset by
			// CleanUpRPC.
			id = iterator++;
			time = 0;
		}

		public static int iterator =0;
	}
	public List<GameMessage> sentMessage = new List<GameMessage>();
	/// <summary>
	/// Ids already handled from the other player, used to drop resent duplicates.
	/// </summary>
	public List<int> receivedMessage = new List<int>();

	float _ttl = 0.5f;

	/// <summary>
	/// Pending revenge timeout; stopped when an answer is sent or received.
	/// </summary>
	Coroutine _revengeCoroutine = null;
	/// <summary>
	/// Set when this player asked for a rematch, so a request arriving while it is set is accepted
	/// at once.
	/// </summary>
	bool _askedRevenge;

	void Awake() {
		// A second copy is destroyed so instance stays the one persistent object.
		if(instance != null) {
			Destroy(gameObject);
		} else {
			instance = this;
			DontDestroyOnLoad(gameObject);
			base.tag = "Destroy-Zone";

			if(networkRPC == null) networkRPC = GetComponent<PhotonView>();
		}
	}

    public PhotonView networkRPC;

	bool _checkAck = false;
	void Start()
	{
		_checkAck = true;
		StartCoroutine(UpdateAcknowledge());
	}

	public IEnumerator UpdateAcknowledge()
	{
		while (_checkAck)
		{
			// Errors are logged rather than thrown so the resend loop keeps running.
			try
			{
				if (ConnectionManager.IsRoomConnected())
				{
					int indexAcknowledge = 0;
					while(indexAcknowledge < sentMessage.Count)
					{
						// time grows by one frame's Time.deltaTime per 0.125 s tick, not by the
						// wait itself. At 60 frames per second (about 0.0167) it takes about 30
						// ticks, roughly 3.75 s, to pass _ttl 0.5, and the count restarts after
						// each resend.
						sentMessage[indexAcknowledge].time += Time.deltaTime;
						if(!sentMessage[indexAcknowledge].Acked && sentMessage[indexAcknowledge].time > _ttl)
						{
							networkRPC.RPC(sentMessage[indexAcknowledge].method, PhotonTargets.Others, sentMessage[indexAcknowledge].param, sentMessage[indexAcknowledge].id);
							Debug.Log("NetworkRPC::UpdateAcknowledge : Re-Send id " + sentMessage[indexAcknowledge].id);
							sentMessage[indexAcknowledge].time = 0;
						}
						indexAcknowledge++;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message + "\n" + e.StackTrace);
			}

			yield return new WaitForSeconds(0.125f);
		}
	}

	void OnDestroy()
	{
		// Only the registered instance clears shared state; destroyed duplicates leave it alone.
		if(instance != this) return;
		instance = null;
		CleanUpRPC();
		playerProfil = null;
	}

	public void CleanUpRPC()
	{
		_fighterInfo = null;
		_opponentFighterInfo = null;
		// Ids restart at 0, and the peer drops any id still in its receivedMessage, so that list
		// has to be cleared through InitRPC before reused ids are accepted.
		GameMessage.iterator = 0;
	}

	public void InitRPC()
	{
		sentMessage.Clear();
		receivedMessage.Clear();
	}

	/// <summary>
	/// Runs action once after the delay unless the coroutine is stopped first; used for the revenge
	/// timeouts.
	/// </summary>
	IEnumerator TimeOut(float seconds, System.Action action)
	{
		yield return new WaitForSeconds(seconds);

		if(action != null)
			action();
	}

	#region RPCs
	public void SetFighterInfo(UserSpirit userSpirit, Spirit spirit, int jinraiSlot1, int jinraiSlot2, int jinraiSlot3, UserEquipment weapon, UserEquipment shield)
    {
        // Stored for the parameterless SendProfil, which sends whatever was set here last; it is
        // null before the first call or after CleanUpRPC.
        _fighterInfo = new FighterInfo(playerProfil.user, userSpirit, jinraiSlot1, jinraiSlot2, jinraiSlot3, weapon, shield);
    }

    public void SendProfil()
    {
        SendProfil(_fighterInfo);
    }

    public void SendProfil(UserSpirit userSpirit, Spirit spirit, int jinraiSlot1, int jinraiSlot2, int jinraiSlot3, bool IA = false)
	{
		SendProfil(new FighterInfo(playerProfil.user, userSpirit, jinraiSlot1, jinraiSlot2, jinraiSlot3, null, null), IA);
	}

    /// <summary>
    /// The other player answers through ReceiveAskForSendProfil by sending its own profile back.
    /// </summary>
    public void AskForSendProfil()
    {
        networkRPC.RPC("ReceiveAskForSendProfil", PhotonTargets.Others);
    }

    public void SendProfil(FighterInfo fighter, bool IA = false)
	{
        if (IA)
        {
            // Bot path: the profile goes straight into ReceiveOpponentProfil, so it becomes this
            // client's opponent.
            ReceiveOpponentProfil(ObjectSerializer.ObjectToByteArray(new FighterStruct(fighter)));
        }
        else
        {
            networkRPC.RPC("ReceiveOpponentProfil", PhotonTargets.Others, ObjectSerializer.ObjectToByteArray(new FighterStruct(fighter)));
        }                
	}

	public void SendReadyToFight()
    {
        if (IALogic.BaseBot.baseInstance != null && IALogic.BaseBot.baseInstance.Started)
        {
            ReceiveReadyToFight(true);
        }
        else
        {
            networkRPC.RPC("ReceiveReadyToFight", PhotonTargets.Others, true);
        }

	}

    public void SendReadyChanged(bool ready, bool IA = false)
    {
        if (IA)
        {
            ReceiveReadyChanged(ready);
        }
        else
        {
            networkRPC.RPC("ReceiveReadyChanged", PhotonTargets.Others, ready);
        }
    }

    public void SendSymbolFightAndStats(int fightSlot, bool IA = false)
	{
        SymFightStatsNetwork symStat = new SymFightStatsNetwork()
        {
            symbolsFights = FightSystem.instance.ConvertForNetwork(fightSlot),
            statMod = GameManager.instance.statsManager._modifierStats[0]
        };

		SendSymbolFightAndStats(symStat, IA);
	}

    public void SendSymbolFightAndStats(SymFightStatsNetwork symStatNetwork, bool IA = false)
    {
        // A running bot gets this player's data directly. IA true delivers the data locally to the
        // matching Receive method as if the opponent sent it, with id 0; while the bot runs, that
        // method neither dedupes nor acknowledges it.
        if (IALogic.BaseBot.baseInstance != null && IALogic.BaseBot.baseInstance.Started && !IA)
        {
            IALogic.BaseBot.baseInstance.ReceiveSymbolFightAndStats(symStatNetwork);
        }
        else if (IA)
        {
            ReceiveSymbolFightAndStats(ObjectSerializer.ObjectToByteArray(symStatNetwork), 0);
        }
        else
        {
            // Recorded before the RPC goes out so UpdateAcknowledge can resend it under the same
            // id until ReceiveAck arrives.
            byte[] param = symStatNetwork.ObjectToByteArray();
            GameMessage gameMessage = new GameMessage("ReceiveSymbolFightAndStats", param);
            sentMessage.Add(gameMessage);
            networkRPC.RPC("ReceiveSymbolFightAndStats", PhotonTargets.Others, param, gameMessage.id);
            gameMessage = null;
        }
    }

    public void SendRevengeRequest()
    {
        if(IALogic.BaseBot.baseInstance != null && IALogic.BaseBot.baseInstance.Started)
        {
            // Against a bot no request is sent; after 1 to 3 random seconds the answer is a
            // refusal.
            _askedRevenge = true;
            _revengeCoroutine = StartCoroutine(TimeOut(UnityEngine.Random.Range(1.0f, 3.0f), delegate
            {
                ReceiveRevengeAnwser(false);
            }));
        }
        else
        {
        networkRPC.RPC("ReceiveRevengeRequest", PhotonTargets.Others, playerProfil.user.userName);

        _askedRevenge = true;

		// No answer within timeout seconds counts as a refusal; an earlier answer stops this
		// coroutine in ReceiveRevengeAnwser.
		_revengeCoroutine = StartCoroutine(TimeOut(timeout, delegate
		{ 
			ReceiveRevengeAnwser(false);
		}));
        }
	}

    /// <summary>
    /// Also used as the Yes/No popup's click handler.
    /// </summary>
    public void SendRevengeAnwser(bool isYes, object userState = null)
    {
        if(_revengeCoroutine != null)
        {
            StopCoroutine(_revengeCoroutine);
            _revengeCoroutine = null;
        }

		networkRPC.RPC("ReceiveRevengeAnwser", PhotonTargets.Others, isYes);            

        // A yes is applied locally too, since the RPC only updates the other side.
        if(isYes)
        {
            FightOptions.instance.ReceiveRevenge(isYes);
        }
    }

    public void SendSymbol(Symbol.SymbolType symbol, Symbol.SymbolType jinrai, bool IA = false)
    {
        // Each enum value is sent as one byte, so both must fit in 0–255; ReceiveSymbol casts them
        // back in the same order.
        byte[] param = new byte[] { (byte)symbol, (byte)jinrai };

        if (IALogic.BaseBot.baseInstance != null && IALogic.BaseBot.baseInstance.Started && !IA)
        {
            // The bot only gets the symbol and whether a jinrai was used.
            IALogic.BaseBot.baseInstance.ReceiveSymbol(symbol, jinrai != Symbol.SymbolType.None);
        }
        else if(IA)
        {
            ReceiveSymbol(param, 0);
        }
        else
        {
            GameMessage gameMessage = new GameMessage("ReceiveSymbol", param);
            sentMessage.Add(gameMessage);
            networkRPC.RPC("ReceiveSymbol", PhotonTargets.Others, param, gameMessage.id);
            gameMessage = null;
        }
    }

	public void SendBonusPassiveID(int passiveID, bool IA = false)
	{
        if (IA)
        {
            ReceiveBonusPassiveID(passiveID);
        }
        else
        {
            networkRPC.RPC("ReceiveBonusPassiveID", PhotonTargets.Others, passiveID);
        }
    }

	public void SendDrawGameplayGesture(DrawGameplayManager.GestureResult gestureResult, bool IA = false)
	{
        if (IALogic.BaseBot.baseInstance != null && IALogic.BaseBot.baseInstance.Started && !IA)
        {
           IALogic.BaseBot.baseInstance.ReceiveDrawGameplayGesture();
        }
        else if (IA)
        {
            ReceiveDrawGameplayGesture(gestureResult.ObjectToByteArray(), 0);
        }
        else
        {
            byte[] param = gestureResult.ObjectToByteArray();
            GameMessage gameMessage = new GameMessage("ReceiveDrawGameplayGesture", param);
            sentMessage.Add(gameMessage);
            networkRPC.RPC("ReceiveDrawGameplayGesture", PhotonTargets.Others, param, gameMessage.id);
            gameMessage = null;
        }
    }

	public void SendP4Talks(int sentenceID)
	{
		networkRPC.RPC("ReceiveP4Talks", PhotonTargets.Others, sentenceID);
	}
	#endregion

	#region RPCListeners
	bool IsAlreadyReceived(int id)
	{
		// A repeat id means the first ack may have been lost, so it is acknowledged again before
		// being dropped. While a bot runs, no dedupe is done.
		if((IALogic.BaseBot.baseInstance == null || IALogic.BaseBot.baseInstance.Started == false) && receivedMessage.Contains(id))
		{
			networkRPC.RPC("ReceiveAck", PhotonTargets.Others, id);
			return true;
		}
		return false;
	}

    [PunRPC]
    public void ReceiveSymbol(byte[] receivedData, int id)
    {
        if (IsAlreadyReceived(id)) return;
        Symbol.SymbolType symbol = (Symbol.SymbolType)receivedData[0];
        Symbol.SymbolType jinrai = (Symbol.SymbolType)receivedData[1];

        FightSystem.instance.SetSymbol(symbol, jinrai, Player.Player2);
        
		// Acking only after SetSymbol has run means an exception above leaves the id unrecorded,
		// so a resend is processed again.
		if(IALogic.BaseBot.baseInstance == null || IALogic.BaseBot.baseInstance.Started == false)
		{
	    	networkRPC.RPC("ReceiveAck", PhotonTargets.Others, id);
			receivedMessage.Add(id);
		}
    }

    [PunRPC]
	public void ReceiveRevengeRequest(string playerName)
	{
        Scene scene = SceneManager.GetActiveScene();
        // Requests only take effect in "Phase4"; elsewhere ReceiveRevengeRequestLate polls every
        // 0.2 s until that scene is active and then retries.
        if (scene.name == "Phase4")
        {
            // Both players asked, so accept at once; with no energy manager or no energy left,
            // refuse.
            if (_askedRevenge)
            {
                SendRevengeAnwser(true);
            }
            else if (EnergyMgr.instance == null || (EnergyMgr.instance != null && EnergyMgr.instance.Empty))
            {
                SendRevengeAnwser(false);
            }
            else
            {
                PopUpYesNo popup = PopUpManager.Instance.Show(PopUpManager.PopUpType.YesNo,
                    playerName + TranslationManager.GetTranslationStatic("RevengeMessage", "Phase4"), TranslationManager.GetTranslationStatic("RevengeTitle", "Phase4")) as PopUpYesNo;
                popup.OnClickedHandler += SendRevengeAnwser;

                // On timeout the popup closes without sending an answer; the requester's own
                // timeout then reports a refusal.
                _revengeCoroutine = StartCoroutine(TimeOut(timeout, delegate
                {
                    if (FightOptions.instance != null) FightOptions.instance.revengeButton.interactable = false;
                    popup.Hide();
                }));
            }
        }
        else
        {
            StartCoroutine(ReceiveRevengeRequestLate(playerName));
        }
	}

    IEnumerator ReceiveRevengeRequestLate(string playerName)
    {
        while(SceneManager.GetActiveScene().name != "Phase4")
        {
            yield return new WaitForSeconds(0.2f);
        }

        ReceiveRevengeRequest(playerName);
    }

	[PunRPC]
	public void ReceiveRevengeAnwser(bool isYes)
	{
        // Also reached from the local timeouts with false.
        _askedRevenge = false;
		FightOptions.instance.ReceiveRevenge(isYes);

		if(_revengeCoroutine != null)
		{
			StopCoroutine(_revengeCoroutine);
			_revengeCoroutine = null;
		}
	}

	[PunRPC]
	public void ReceiveOpponentProfil(byte[] profilByte)
	{
        // The payload is a serialized FighterStruct built by SendProfil.
        FighterStruct fighterStruct = profilByte.ByteArrayToObject() as FighterStruct;

        _opponentFighterInfo = new FighterInfo(fighterStruct);

		Player2Mgr.instance.Connector_OnJoined(_opponentFighterInfo);
		ConnectionManager.SetRemoteGCMID(fighterStruct.gcmID);
	}

	[PunRPC]
	public void ReceiveReadyToFight(bool ready)
	{
		Player2Mgr.instance.SetReady();
	}

    [PunRPC]
    public void ReceiveReadyChanged(bool ready)
    {
        Phase0Manager.instance.SetReady(ready, Player.Player2);
    }

    [PunRPC]
    public void ReceiveSymbolFightAndStats(byte[] symFightStatsByte, int id)
    {
        // Duplicates return before any effect, so stats are inserted once per id.
        if (IsAlreadyReceived(id)) return;
        SymFightStatsNetwork symStatNetwork = symFightStatsByte.ByteArrayToObject() as SymFightStatsNetwork;

        if (symStatNetwork != null)
        {
            if (FightSystem.instance != null)
            {
                FightSystem.instance.ReceiveOpponentFight(FightSystem.instance.ConvertForGame(symStatNetwork.symbolsFights),
                    symStatNetwork.symbolsFights.successReact, symStatNetwork.symbolsFights.categoryReact);
            }

            // statMod is applied for player 2 even when FightSystem is absent.
            GameManager.instance.statsManager.InsertStatP2(symStatNetwork.statMod);
        }

		if(IALogic.BaseBot.baseInstance == null || IALogic.BaseBot.baseInstance.Started == false)
		{
	    	networkRPC.RPC("ReceiveAck", PhotonTargets.Others, id);
			receivedMessage.Add(id);
		}
    }

	[PunRPC]
	public void ReceiveBonusPassiveID(int passiveID)
	{
		if(Player2Mgr.instance != null) Player2Mgr.instance.player2.user.passiveId = passiveID;

		if(FightOptions.instance != null) FightOptions.instance.bonusManager.OnOpponentPassiveIDReceived();
	}

	[PunRPC]
	public void ReceiveDrawGameplayGesture(byte[] data, int id)
	{
        if (IsAlreadyReceived(id)) return;
        DrawGameplayManager.GestureResult gestureResult = data.ByteArrayToObject() as DrawGameplayManager.GestureResult;
        DrawGameplayManager.OnReceiveGestureStatic(gestureResult);

        if (IALogic.BaseBot.baseInstance == null || IALogic.BaseBot.baseInstance.Started == false)
        {
            networkRPC.RPC("ReceiveAck", PhotonTargets.Others, id);
            receivedMessage.Add(id);
        }
	}

	[PunRPC]
	public void ReceiveP4Talks(int sentenceID)
	{
		// While P4TalkManager reports it could not take the sentence, the sentence is retried
		// every 0.5 s with no limit.
		if(!P4TalkManager.OnReceiveSentenceRPC(sentenceID))
			StartCoroutine(ReceiveSentenceRPC(sentenceID));
	}

	IEnumerator ReceiveSentenceRPC(int sentenceID)
	{
		yield return new WaitForSeconds(0.5f);

		ReceiveP4Talks(sentenceID);
	}

    #endregion

    [PunRPC]
    public void ReceiveAskForSendProfil()
    {
        try
        {
            // Builds this player's fighter from GameManager's current spirit, weapon and shield
            // and sends it. Any failure on the way shows an error popup, and closing that popup
            // returns to the arena menu.
            playerProfil = GameManager.instance.playerProfil;

            UserSpirit userSpirit = GameManager.instance.userSpirits.GetFromId(playerProfil.user.spiritId);
            Spirit spirit = GameManager.instance.spirits.GetFromId(userSpirit.spiritId);
            UserEquipment userWeapon = GameManager.instance.userWeapons.GetFromId(userSpirit.WeaponId);
            UserEquipment userShield = GameManager.instance.userShields.GetFromId(userSpirit.ShieldId);

            SetFighterInfo(userSpirit, spirit, userSpirit.jinraiIdSlot1, userSpirit.jinraiIdSlot2, userSpirit.jinraiIdSlot3, userWeapon, userShield);

            SendProfil();
        }
        catch (Exception)
        {
            PopUpInfo connectError = PopUpManager.Instance.Show(PopUpManager.PopUpType.Information,
                TranslationManager.GetTranslationStatic("SendProfilError", "Errors"), 
                TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors")) as PopUpInfo;

            connectError.SetCloseCallBack(OnClosedPopUpError);
        }
    }

    void OnClosedPopUpError()
    {
        SmoothSceneLoader.SwitchToScene("Main Menu", delegate
        {
            MenusNavigator.ChangeStateForceSync(MenuHolder.Menus.Arena);
            PhasePre0Manager.OpenAsUsual();
        });
    }

    public void SendTest()
    {
        networkRPC.RPC("ReceiveTest", PhotonTargets.Others, null);
    }

    [PunRPC]
    public void ReceiveTest()
    {
        Debug.Log("ok");
    }

	[PunRPC]
	public void ReceiveAck(int id)
	{
		Debug.Log("ack received id : " + id);
		// An ack for a record already cleared by InitRPC finds nothing and only logs a warning.
		GameMessage message = sentMessage.Find(m => m.id == id);

		if(message != null) message.Acked = true;
		else Debug.LogWarning("message not found id : " + id);
	}
}
