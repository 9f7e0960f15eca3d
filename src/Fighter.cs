/*
 * Holds one combatant's spirit, equipment, doki and life state. The constructor resolves the
 * spirit and registers its stats with the stats manager by player and game mode. It then builds
 * the DokiManager and LifeFighter, which read those stats and the bar animator. InitRound rebinds
 * a new bar and resets life and doki for the next round.
 */
using UnityEngine;

public class Fighter{
	private Player player; 

	private UserSpirit _choosenSpirit;
	private Spirit _spirit;

	private UserEquipment[] _equipments;

	private DokiManager _dokiManager;
	private LifeFighter _lifeFighter;

	public Fighterz fighterGo;

	public LifeBarAnimator barAnimator;


	public Fighter(FighterManager fM, UserSpirit fighterSpirit, UserEquipment[] equipments, LifeBarAnimator barAnimator, int dokiPercentStartPoints, float finalHurtPercent, Player player){
		_choosenSpirit = fighterSpirit;
		_spirit = GameManager.instance.spirits.GetFromId (_choosenSpirit.spiritId);
		_equipments = equipments;

		this.player = player;

		this.barAnimator = barAnimator;
		barAnimator.SetSpiritName(_spirit.name);
		// Player 1 always uses its own spirit's stats. For the other player, Arena does the same,
		// BossEvent uses the event spirit's stats, and any other mode registers nothing.
		if (player == Player.Player1) {
			GameManager.instance.statsManager.SetSpirit(_choosenSpirit, GameManager.instance.spiritStats.GetFromSpiritId(_spirit.id), this.player);
		} else {
			switch(GameMode.FightMode){
			        case GameMode.Mode.Arena : 
				GameManager.instance.statsManager.SetSpirit(_choosenSpirit, GameManager.instance.spiritStats.GetFromSpiritId(_spirit.id), this.player);
				break;
			case GameMode.Mode.BossEvent : 
				GameManager.instance.statsManager.SetSpirit(_choosenSpirit, GameManager.instance.spiritStats.GetEventSpirit(), this.player);
				break;
			}
		}
		_dokiManager = new DokiManager (this, dokiPercentStartPoints);
		_lifeFighter = new LifeFighter (this, finalHurtPercent);
	}

	public LifeFighter LifeFighter{get{return _lifeFighter;}}

	public UserSpirit ChoosenSpirit{get{return _choosenSpirit;}}

	public Spirit Spirit {get{return _spirit;}}

	public int HammerAttack{get{return _equipments[0].statModifier.atkModifier;}}

	public DokiManager DokiManager{get{return _dokiManager;}}

	public Player Player{get{ return player; }}

	// Methodes
	public void ApplyWeaponModifier(){
		if (_equipments != null) {
			for (int i = 0; i < _equipments.Length; i++) {
				if (_equipments [i] != null) {
					_equipments [i].statModifier.Permanent = true;

					_equipments [i].statModifier.Apply (player);
				}
			}
			StatModifier setsStats = GameManager.instance.equipmentSets.GetSetStats (_equipments [0], _equipments [2]);
			if (setsStats != null) {
				setsStats.Apply (player);
			}
		}
	}

	public void SubscribeFighterKilled(AnimationEventHandler method){
		_lifeFighter.fighterKilled += method;
	}

	public void InitRound(LifeBarAnimator barAnimator){
		// The bar is replaced first because InitDokiRound drives the animator held in this field.
		this.barAnimator = barAnimator;
		LifeFighter.InitLifeRound ();
		DokiManager.InitDokiRound ();
		barAnimator.SetAvatarImage(GameManager.instance.spirits.GetFromId(ChoosenSpirit.spiritId).GetAvatar(ChoosenSpirit.GetSelectedSkinName()));
	}
}
