/*
 * Sets up and runs a fight as a scene-persistent singleton. Start builds the first fighter from
 * the local player's spirit and equipment, and a second one from the network opponent's data or a
 * copy of player 1. It then wires knockouts to FightSystem and schedules weapon effects. The
 * winner flags decide which K.O. message ShowKO shows, and OnPlayerUpdated settles rank once the
 * profile update returns.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FighterManager : MonoBehaviour {
	public const int MAX_ROUND = 4; 

	public static FighterManager instance;

	public int fighterCount;

	public float subComboScaleDown;

	public float hideComboTime;

	private Fighter[] _fighters;

	private LifeManager _lifeManager;

	public float showKOTime = 1.0f;

	private bool _p1Winner, _p2Winner;

	private int _loosedRank;
	
	//GETTER
	public bool IsP1Winner{get{return _p1Winner;}}
	public bool IsP2Winner{get{return _p2Winner;}}
	public Fighter[] Fighters{get{return _fighters;}}
	public LifeManager LifeManager{get{ return _lifeManager; }}
	static private int _round = 1;
	static public int  Round{ get { return _round; } }
	public int  LossedRank{ get { return _loosedRank; } }

	
	/// <summary>
	/// Registers as the static instance and, in network games, listens for the opponent leaving;
	/// OnDestroy clears the instance and the fighter references.
	/// </summary>
	void Awake(){
		instance = this;
		DontDestroyOnLoad (gameObject);
        tag = "Destroy-Zone";
		_p1Winner = _p2Winner = false;

        if (GameManager.instance != null && GameManager.instance.useNetwork) {
			ConnectionManager.instance.playerDisconnected += OnOpponentDisconnected;
        }
	}

    void OnOpponentDisconnected()
    {
        // Only the Phase4 scene with a FightOptions instance is affected: talks stop, revenge is
        // disabled and an active bonus panel is cancelled.
        if (SceneManager.GetActiveScene().name == "Phase4" && FightOptions.instance != null)
        {
            P4TalkManager.DeactiveTalks();

            FightOptions.instance.DisableRevenge();

            if (FightOptions.instance.bonusManager.gameObject.activeInHierarchy)
                FightOptions.instance.bonusManager.Cancel();
        }
    }


	
	void Start(){
		LifeBarAnimator leftBar = null, rightBar = null;

		UserSpirit fS1 = null, fS2 = null;
			
		fS1 = GameManager.instance.userSpirits.GetFromId(GameManager.instance.playerProfil.user.spiritId);

		// Slot 0 holds the weapon and slot 2 the shield; slot 1 stays empty, and a negative id
		// leaves its slot null.
		UserEquipment[] equipments = new UserEquipment[3];
		if(fS1.WeaponId >= 0)
			equipments[0] = GameManager.instance.userWeapons.GetFromId<UserEquipment>(GameManager.instance.userWeapons.list, fS1.WeaponId);
		if(fS1.ShieldId >= 0)
			equipments[2] = GameManager.instance.userShields.GetFromId<UserEquipment>(GameManager.instance.userShields.list, fS1.ShieldId);
		
		GameObject _leftLB = GameObject.FindGameObjectWithTag("LeftLB");

		if(_leftLB){
			leftBar = _leftLB.GetComponent<LifeBarAnimator>();

			// The right bar is looked up only when a left bar exists and there is more than one
			// fighter.
			if(fighterCount > 1)
				rightBar = (GameObject.FindGameObjectWithTag("RightLB")).GetComponent<LifeBarAnimator>();
		}

		_lifeManager = new LifeManager(this, subComboScaleDown, hideComboTime);
		
		_fighters = new Fighter[fighterCount];
		// The stats manager is sized before any Fighter is built, since each Fighter constructor
		// registers its spirit there.
		GameManager.instance.statsManager.Init (fighterCount);

		int dokiPercent = 100;
		int finalHurt = (int)GameManager.instance.gameSettings.GetSettingFromType ("FightSystemGameSetting").GetSettingValue (FightSystemGameSetting.SettingsRef.finalHurtPercent.ToString());

		dokiPercent = (int)GameManager.instance.gameSettings.GetSettingFromType ("FightSystemGameSetting").GetSettingValue (FightSystemGameSetting.SettingsRef.dokiPercentStartPoint.ToString());

		_fighters [0] = new Fighter (this, fS1, equipments, leftBar, dokiPercent, finalHurt, Player.Player1);
		if (fighterCount >= 2) {

			if(GameManager.instance.useNetwork)
			{
				fS2 = Player2Mgr.instance.player2.userSpirit;

				equipments = new UserEquipment[3];
				equipments[0] = Player2Mgr.instance.player2.weapon;
				equipments[2] = Player2Mgr.instance.player2.shield;
			}
			else
			{
				// Offline, the second fighter reuses player 1's spirit and the same equipment
				// array.
				fS2 = fS1;
			}

			_fighters [1] = new Fighter (this, fS2, equipments, rightBar, dokiPercent, finalHurt, Player.Player2);
		}

		if(leftBar){
			leftBar.SetAvatarImage(GameManager.instance.spirits.GetFromId(fS1.spiritId).GetAvatar(fS1.GetSelectedSkinName()));
			leftBar.SetPlayerName(GameManager.instance.playerProfil.user.userName);
		}
		
		if(rightBar){
			rightBar.SetAvatarImage(GameManager.instance.spirits.GetFromId(fS2.spiritId).GetAvatar(fS2.GetSelectedSkinName()));
			if(GameManager.instance.useNetwork)
				rightBar.SetPlayerName(PhotonGameNetwork.instance != null && PhotonGameNetwork.instance.OpponentFighterInfo != null ? PhotonGameNetwork.instance.OpponentFighterInfo.user.userName : "None");
			else
				rightBar.SetPlayerName("None");
		}
		
		// On déclenche la fin d'acado en cas de K.O

		_fighters[0].LifeFighter.fighterKilled += FightSystem.instance.FighterKilled;
		if(_fighters.Length > 1)
			_fighters[1].LifeFighter.fighterKilled += FightSystem.instance.FighterKilled;


		// Weapon effects are applied a tenth of a second later, not during Start.
		Invoke("ApplyWeaponEffects", 0.1f);
		
		FightPassiveBonusManager.InitAndLaunch (fighterCount);

		FightSystem.instance.Init();
		GameManager.instance.playerProfil.UpdateSO(null, OnPlayerUpdated);
	}
	
	/// <summary>
	/// Runs as the callback of the profile update. The rank loss against the opponent is taken off
	/// the network profile only when the network instance and the opponent both exist. The commit
	/// of Rank and totalBattles happens in every case.
	/// </summary>
	private void OnPlayerUpdated(object obj, System.Exception error, object userState)
	{
		if (PhotonGameNetwork.instance != null && Player2Mgr.instance != null && Player2Mgr.instance.player2 != null) {
			_loosedRank = PhotonGameNetwork.instance.playerProfil.user.RankCalculator(Player2Mgr.instance.player2.user.stats.Rank, false);
			PhotonGameNetwork.instance.playerProfil.user.stats.Rank -= _loosedRank;
		}
		GameManager.instance.playerProfil.Commit(new object[]{new UpdateTag[]{UpdateTag.Rank, UpdateTag.totalBattles}});
	}

	/// <summary>
	/// Only the first winner call in a fight schedules ShowKO, so a second call before it runs
	/// makes it report a double K.O.
	/// </summary>
	void SetPlayer1Winner(SpiritAnimation anim){
		if (!_p1Winner && !_p2Winner) {
			Invoke ("ShowKO", showKOTime);
		}
		_p1Winner = true;
	}

	void SetPlayer2Winner(SpiritAnimation anim){
		if(!_p1Winner && !_p2Winner){
			Invoke("ShowKO", showKOTime);
		}
		_p2Winner = true;
	}

	public void SetWinner(bool P1Winner, bool P2Winner){
		_p1Winner = P1Winner;
		_p2Winner = P2Winner;
	}

	/// <summary>
	/// Checks in order: round time limit, either fighter still at 100 percent life, both flags set,
	/// then a plain K.O.
	/// </summary>
	void ShowKO(){
		if(RoundSetter.instance.RoundLimitReached){
			InfoText.instance.Show("TimeOutKO", true);
		}else if(_fighters[0].LifeFighter.CurrentPercentLifePoints == 100.0f || _fighters[1].LifeFighter.CurrentPercentLifePoints == 100.0f){
			InfoText.instance.Show("PerfectKO", true);
		}else if(_p1Winner && _p2Winner){
			InfoText.instance.Show("DOUBLE K.O", true);
		}else{
			InfoText.instance.Show("K.O", true);
		}
	}
	
	/// <summary>
	/// Equal life points set both winner flags; otherwise the higher total sets its fighter's flag.
	/// </summary>
	public void EndFight(){
		if(Fighters[0].LifeFighter.pCurrentLifePoints == Fighters[1].LifeFighter.pCurrentLifePoints){
			SetPlayer1Winner(null);
			SetPlayer2Winner(null);
		}

		if(Fighters[0].LifeFighter.pCurrentLifePoints > Fighters[1].LifeFighter.pCurrentLifePoints)
		{
			SetPlayer1Winner(null);
		}
		else
		{
			SetPlayer2Winner(null);
		}
	}


	#region FIGHTER MANAGEMENT
	
	private void ApplyWeaponEffects(){
		_fighters [0].ApplyWeaponModifier ();
		if (fighterCount >= 2) {
			_fighters [1].ApplyWeaponModifier ();
		}
	}

	/// <summary>
	/// The Player value is used directly as the index into the fighter array.
	/// </summary>
	public void InitFighterGo(Fighterz fighterGo, Player player){
		Fighters[(int)player].fighterGo = fighterGo;
	}
	#endregion


	void OnDestroy(){
		instance = null;
		_lifeManager.manager = null;
		_lifeManager = null;
		for(int i = 0; i < _fighters.Length; i++)
		{
                _fighters[i].fighterGo = null;
				_fighters[i] = null;
		}
	}
}
