/*
 * Runs the local side of a networked rock-paper-scissors fight between two spawned fighters. Init
 * wires up the panel and react events and spawns the fighters. Each turn, StartFilling opens a
 * selection window, SendSymbol closes it, and SetSymbol collects both sides' symbols before
 * SwichToReact resolves them into a SymbolFight. The react result, through Fight and FightEnded,
 * regenerates doki and hands the fight to FightInterpretor and the network, while
 * ReceiveOpponentFight replays the opponent's copy. AnimationEnded waits for both replays before
 * the next turn, and EndFight or FighterKilled leads to loading the Phase4 scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class FightSystem : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake and cleared in OnDestroy; FightSystemUI and other scripts reach the
    /// fight through it.
    /// </summary>
    public static FightSystem instance;

    public PercheminManager percheminJ1;
    public PercheminManager percheminJ2;

    /// <summary>
    /// DisplayFighterz destroys the parent GameObject of each of these before the fighters are
    /// shown.
    /// </summary>
    public GameObject[] sceneRolls;

    /// <summary>
    /// Holds the two spawned fighters, index 0 for Player1 and 1 for Player2. The array is created
    /// in Init, so SetSymbol's count check and OnDestroy rely on Init having run.
    /// </summary>
    Fighterz[] fighterz;

    public RoundSetter roundSetter;

    /// <summary>
    /// React bar result from the latest Fight call, read again by FightEnded and ConvertForNetwork
    /// for this side.
    /// </summary>
    MultiFillingColorBar.FillingValues _lastReactValue;

    /// <summary>
    /// While true, FightEnded skips its animation and interpretation step.
    /// </summary>
    bool _jinraiPhase = false;
    /// <summary>
    /// Counts interpretation callbacks; AnimationEnded starts the next turn when the count reaches
    /// two.
    /// </summary>
    int _animationEndedCount = 0;

    public bool debugMode;

	// Use this for initialization
	void Awake ()
    {
        instance = this;

        _fightEnded = false;

        _currentFilling = false;
        _choosenSymbolP1 = Symbol.SymbolType.None;
        _choosenJinraiIDP1 = Symbol.SymbolType.None;

        // Doki regen amounts for a successful attack, defence or draw and for a failure, read once
        // from game settings and paid out by RegenDoki.
        _dokiAtkOk = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.dokiAtkOk.ToString());
        _dokiDefOk = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.dokiDefOk.ToString());
        _dokiDrawOk = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.dokiDrawOk.ToString());
        _dokiFail = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.dokiFail.ToString());

        // Reaching the round limit ends the fight through EndFight.
        roundSetter.roundLimitReach += new System.Action(EndFight);
    }

    public void Init()
    {
        // Making SystemFight the active scene means GameObjects instantiated afterwards, such as
        // the fighters, are created in it.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("SystemFight"));

        // Player1's symbol and jinrai choices arrive through panel lock events, and a lock on the
        // react panel triggers Fight.
        FightSystemUI.instance.symbolPanelAnimation.SymbolLocked += new System.Action<Symbol.SymbolType>(SetChosenSymbolP1Timed);    
        FightSystemUI.instance.symbolPanelAnimation.JinraiLocked += new System.Action<Symbol.SymbolType>(SetChosenJinraiP1Timed);
        FightSystemUI.instance.reactPanelAnimation.ReactLocked += new System.Action<SymbolFight.ActionType,MultiFillingColorBar.FillingValues>(Fight);

        fighterz = new Fighterz[2];

        percheminJ1.percheminPlayer = Player.Player1;
        percheminJ2.percheminPlayer = Player.Player2;

        // The fighters are spawned 0.1 seconds later through InstantiateFighterzLate.
        Invoke("InstantiateFighterzLate", 0.1F);
    }

    /// <summary>
    /// Records the symbol and the jinrai together, under the same open-window and still-unset
    /// checks as the two timed setters.
    /// </summary>
    void symbolPanelAnimation_SymbolLocked(Symbol.SymbolType symbol, Symbol.SymbolType jinrai)
    {
        if (_currentFilling && _choosenSymbolP1 == 0 && _choosenJinraiIDP1 == 0)
        {
            _choosenSymbolP1 = symbol;
            _choosenJinraiIDP1 = jinrai;
        }
    }

    /// <summary>
    /// Keeps only the first symbol locked after StartFilling. Once the field is no longer zero, or
    /// SendSymbol has closed the window, later locks are ignored.
    /// </summary>
    void SetChosenSymbolP1Timed(Symbol.SymbolType symbol)
    {
        if (_currentFilling && _choosenSymbolP1 == 0)
            _choosenSymbolP1 = symbol;
    }
    /// <summary>
    /// Applies the same first-lock rule as SetChosenSymbolP1Timed, for the jinrai choice.
    /// </summary>
    void SetChosenJinraiP1Timed(Symbol.SymbolType symbol)
    {
        if (_currentFilling && _choosenJinraiIDP1 == 0)
            _choosenJinraiIDP1 = symbol;
    }

    void InstantiateFighterzLate()
    {
        StartCoroutine(InstantiateFighterz(StateBehaviour.Enter, "InstantiateFighterz"));
    }

    /// <summary>
    /// The body runs only for the Enter state with this exact action name, which is what
    /// InstantiateFighterzLate passes.
    /// </summary>
    IEnumerator InstantiateFighterz(StateBehaviour state, string actionName)
    {
        if (state == StateBehaviour.Enter && actionName == "InstantiateFighterz")
        {
			// Each side's prefab comes from the spirit chosen by the FighterManager fighter at the
			// same index, in that spirit's selected skin.
			string skinName = FighterManager.instance.Fighters [0].ChoosenSpirit.GetSelectedSkinName();
			GameObject firstPlayerPrefabs = GameManager.instance.spirits.GetFromId(FighterManager.instance.Fighters [0].ChoosenSpirit.spiritId).GetSpiritGo(skinName);
			GameObject secondPlayerPrefabs = null;
			skinName = FighterManager.instance.Fighters [1].ChoosenSpirit.GetSelectedSkinName();
			secondPlayerPrefabs = GameManager.instance.spirits.GetFromId(FighterManager.instance.Fighters [1].ChoosenSpirit.spiritId).GetSpiritGo(skinName);

			GameObject FighterzP1 = GameObject.Instantiate(firstPlayerPrefabs);
			GameObject FighterzP2 = GameObject.Instantiate(secondPlayerPrefabs);

			fighterz[0] = FighterzP1.GetComponent<Fighterz>();
			fighterz[1] = FighterzP2.GetComponent<Fighterz>();

			// Set skeletons
			Spine.Unity.SkeletonAnimator SAnimatorP1 =  FighterzP1.GetComponent<Spine.Unity.SkeletonAnimator> ();
			Spine.Unity.SkeletonAnimator SAnimatorP2 = FighterzP2.GetComponent<Spine.Unity.SkeletonAnimator>();
			// skeletonP1 and skeletonP2 must already hold data assets before this runs; each
			// animator is initialized after receiving its asset.
			SAnimatorP1.skeletonDataAsset = skeletonP1;
			SAnimatorP1.Initialize(false);
			SAnimatorP2.skeletonDataAsset = skeletonP2;
			SAnimatorP2.Initialize(false);

			// Renderers and fighters stay hidden until DisplayFighterz reveals them.
			FighterzP1.GetComponent<MeshRenderer> ().enabled = false;
			FighterzP2.GetComponent<MeshRenderer> ().enabled = false;

			SAnimatorP1 = null;
			SAnimatorP2 = null;


            fighterz[0].Display(false);
            fighterz[1].Display(false); 

            // Each fighter gets its own ObjectPooler before its Init is called.
            fighterz[0].gameObject.AddComponent<ObjectPooler>();
            fighterz[1].gameObject.AddComponent<ObjectPooler>();

            fighterz[0].Init(Player.Player1, this);
            fighterz[1].Init(Player.Player2, this);

			firstPlayerPrefabs = null;
			secondPlayerPrefabs = null;
        }

        // A single yield is what makes this method a coroutine.
        yield return null;
    }

    /// <summary>
    /// Last symbol and jinrai picks for each side; the values stay available after the turn ends.
    /// </summary>
    public Symbol.SymbolType LastChoosenSymbolP1 { get { return _choosenSymbolP1; } }
    public Symbol.SymbolType LastChoosenSymbolP2 { get { return _choosenSymbolP2; } }
    public Symbol.SymbolType LastChoosenJinraiP1 { get { return _choosenJinraiIDP1; } }
    public Symbol.SymbolType LastChoosenJinraiP2 { get { return _choosenJinraiIDP2; } }
    SymbolFight _lastSymbolFight;
    /// <summary>
    /// True from StartFilling until SendSymbol; the choice setters accept input only during that
    /// window.
    /// </summary>
    bool _currentFilling;

    /// <summary>
    /// Started by FightSystemUI after the intro. It waits 2.15 seconds in all, removes the scene
    /// rolls' parents, then shows both fighters and reports readiness both locally and over the
    /// network.
    /// </summary>
    public IEnumerator DisplayFighterz()
    {
        yield return new WaitForSeconds(1);

		yield return new WaitForSeconds(0.9f);

		for (int a = 0; a < sceneRolls.Length; a++)
		{
			// Destroying the parent rather than the roll removes each roll's whole parent
			// hierarchy.
			Destroy (sceneRolls[a].transform.parent.gameObject);
		}

        yield return new WaitForSeconds(0.25F);

        fighterz[0].Display(true);
        fighterz[1].Display(true);

        Player2Mgr.instance.SetReady();
        PhotonGameNetwork.instance.SendReadyToFight();
    }

    Symbol.SymbolType _choosenSymbolP1;
    Symbol.SymbolType _choosenSymbolP2;

    Symbol.SymbolType _choosenJinraiIDP1;
    Symbol.SymbolType _choosenJinraiIDP2;

    UserJinRai _choosenJinRaiP1;
    UserJinRai _choosenJinRaiP2;

    /// <summary>
    /// Number of sides that have delivered a symbol this turn; StartFilling resets it.
    /// </summary>
    int _symbolSettedNumber = 0;

    /// <summary>
    /// Opens the selection window and clears Player1's picks so the timed setters accept a new
    /// lock.
    /// </summary>
    public void StartFilling()
    {
        _currentFilling = true;
        _choosenSymbolP1 = Symbol.SymbolType.None;
        _choosenJinraiIDP1 = Symbol.SymbolType.None;
        _symbolSettedNumber = 0;
    }

    float _dokiAtkOk;
    float _dokiDefOk;
    float _dokiDrawOk;
    float _dokiFail;

    public void SendSymbol()
    {
        // No symbol was locked in time. With a previous fight, the panel is locked on last turn's
        // Player1 symbol; without one, the highest of the user's rock, paper and scissor stats is
        // picked.
        if (_choosenSymbolP1 == 0)
        {
            if (_lastSymbolFight != null)
                FightSystemUI.instance.symbolPanelAnimation.LockSymbol(_lastSymbolFight.firstPlayerSymbol, false);
            else
            {
                float fillRock = PhotonGameNetwork.instance.playerProfil.user.stats.Rock;
                float fillPaper = PhotonGameNetwork.instance.playerProfil.user.stats.Paper;
                float fillScissors = PhotonGameNetwork.instance.playerProfil.user.stats.Scissor;

                // Ties fall through to the later branch. Rock 5, paper 3, scissors 5 gives
                // Scissors, and three equal stats also give Scissors.
                if (fillRock > fillPaper)
                {
                    if (fillRock > fillScissors)
                        _choosenSymbolP1 = Symbol.SymbolType.Rock;
                    else
                        _choosenSymbolP1 = Symbol.SymbolType.Scissors;
                }
                else
                {
                    if (fillPaper > fillScissors)
                        _choosenSymbolP1 = Symbol.SymbolType.Paper;
                    else
                        _choosenSymbolP1 = Symbol.SymbolType.Scissors;
                }
            }
        }

        // Closing the window before SetSymbol keeps late panel locks from changing the symbol that
        // is sent.
        _currentFilling = false;
        SetSymbol(_choosenSymbolP1, _choosenJinraiIDP1, Player.Player1);

        // Sends the same symbol and jinrai ID over the network.
        PhotonGameNetwork.instance.SendSymbol(_choosenSymbolP1, _choosenJinraiIDP1);
    }

    /// <summary>
    /// Called once per side each turn, locally for Player1 from SendSymbol. Player2's symbol and
    /// jinrai ID are stored here, while Player1's are already in their fields, so for Player1 only
    /// the UserJinRai is resolved.
    /// </summary>
    public void SetSymbol(Symbol.SymbolType symbol, Symbol.SymbolType jinrai, Player player)
    {
        bool useJinrai = jinrai != Symbol.SymbolType.None;

        if (player == Player.Player2)
        {
            _choosenSymbolP2 = symbol;
            _choosenJinraiIDP2 = jinrai;

            if (useJinrai)
                _choosenJinRaiP2 = GetSymbolJinrai(jinrai, PhotonGameNetwork.instance.OpponentFighterInfo);
            else
                _choosenJinRaiP2 = null;
        }
        else if (player == Player.Player1)
        {
            if(useJinrai)
                _choosenJinRaiP1 = GetSymbolJinrai(jinrai, PhotonGameNetwork.instance.FighterInfo);
            else
                _choosenJinRaiP1 = null;
        }

        // The turn completes when the count equals the fighter count, which is two. A second call
        // for the same side would also count toward it.
        _symbolSettedNumber++;

        if (_symbolSettedNumber == fighterz.Length)
        {
            // A side with a zero symbol reuses its symbol from the previous fight and drops its
            // jinrai ID. This step therefore needs _lastSymbolFight to exist whenever either side
            // is empty.
            if (_choosenSymbolP1 == 0 && _choosenSymbolP2 == 0)
            {
                _choosenSymbolP1 = _lastSymbolFight.firstPlayerSymbol;
                _choosenSymbolP2 = _lastSymbolFight.secondPlayerSymbol;
                _choosenJinraiIDP1 = Symbol.SymbolType.None;
                _choosenJinraiIDP2 = Symbol.SymbolType.None;
            }
            else if(_choosenSymbolP1 == 0)
            {
                _choosenSymbolP1 = _lastSymbolFight.firstPlayerSymbol;
                _choosenJinraiIDP1 = Symbol.SymbolType.None;
            }
            else if (_choosenSymbolP2 == 0)
            {
                _choosenSymbolP2 = _lastSymbolFight.secondPlayerSymbol;
                _choosenJinraiIDP2 = Symbol.SymbolType.None;
            }

            // Each parchment shows its side's symbol and, when a jinrai is used, that jinrai's
            // category.
            percheminJ1.PlaceSymbol(_choosenSymbolP1, (_choosenJinRaiP1 != null) ? ((GameManager.instance.JinraisItems.GetCategory(_choosenJinRaiP1.jinRaiId))) : JinRaiCategory.None);
            percheminJ2.PlaceSymbol(_choosenSymbolP2, (_choosenJinRaiP2 != null) ? ((GameManager.instance.JinraisItems.GetCategory(_choosenJinRaiP2.jinRaiId))) : JinRaiCategory.None);

            StartCoroutine(SwichToReact());
        }
    }

    /// <summary>
    /// Maps Rock, Paper and Scissors to the jinrai1, jinrai2 and jinrai3 slots, taken from the
    /// local fighter for Player1 and from the opponent otherwise, and returns that jinrai's
    /// category. Any other symbol gives None.
    /// </summary>
    JinRaiCategory GetJinRaiCategory(Symbol.SymbolType symbol, Player player)
    {
        switch (symbol)
        {
            case Symbol.SymbolType.Rock:
                if(player == Player.Player1)
                    return GameManager.instance.JinraisItems.GetCategory(PhotonGameNetwork.instance.FighterInfo.jinrai1.jinRaiId);
                else
                    return GameManager.instance.JinraisItems.GetCategory(PhotonGameNetwork.instance.OpponentFighterInfo.jinrai1.jinRaiId);

            case Symbol.SymbolType.Paper:
                if(player == Player.Player1)
                    return GameManager.instance.JinraisItems.GetCategory(PhotonGameNetwork.instance.FighterInfo.jinrai2.jinRaiId);
                else
                    return GameManager.instance.JinraisItems.GetCategory(PhotonGameNetwork.instance.OpponentFighterInfo.jinrai2.jinRaiId);

            case Symbol.SymbolType.Scissors:
                if(player == Player.Player1)
                    return GameManager.instance.JinraisItems.GetCategory(PhotonGameNetwork.instance.FighterInfo.jinrai3.jinRaiId);
                else
                    return GameManager.instance.JinraisItems.GetCategory(PhotonGameNetwork.instance.OpponentFighterInfo.jinrai3.jinRaiId);

            default:
                return JinRaiCategory.None; 
        }
    }

    /// <summary>
    /// Shows both parchments, then the react panel 0.25 seconds later, and resolves the turn. Only
    /// Player1's jinrai goes into the fight.
    /// </summary>
    IEnumerator SwichToReact()
    {
        percheminJ1.Show();
        percheminJ2.Show();
        yield return new WaitForSeconds(0.25F);
        FightSystemUI.instance.reactPanelAnimation.Show();
        FightSymbols(_choosenSymbolP1, _choosenSymbolP2, _choosenJinRaiP1);
        yield return null;
    }

    /// <summary>
    /// Uses the same mapping of Rock, Paper and Scissors to jinrai1, jinrai2 and jinrai3, but
    /// returns the UserJinRai itself. Any other symbol, None included, gives null.
    /// </summary>
    UserJinRai GetSymbolJinrai(Symbol.SymbolType symbol, FighterInfo info)
    {
        switch (symbol)
        {
            case Symbol.SymbolType.Rock:
                return info.jinrai1;
            case Symbol.SymbolType.Paper:
                return info.jinrai2;
            case Symbol.SymbolType.Scissors:
                return info.jinrai3;
            default:
                return null;
        }
    }

    /// <summary>
    /// fightType is not read. The jinrai launches on the fighter whose FighterManager index equals
    /// the player value cast to int.
    /// </summary>
    public void TryLaunchJinRai(SymbolFight.FightType fightType, Player player, UserJinRai userJinrai)
    {
        FighterManager.instance.Fighters[(int)player].DokiManager.LaunchJinRai(userJinrai);
    }

   void Fight(SymbolFight.ActionType action, MultiFillingColorBar.FillingValues reactValues)
    {
        // Stored before the react is shown, because FightEnded and ConvertForNetwork read it
        // later.
        _lastReactValue = reactValues;

		// React resolves the stored fight with the player's action and bar result, and its boolean
		// decides success. Inaction is passed separately so the feedback sprite can be chosen.
		FightSystemUI.instance.DisplayReact(_lastSymbolFight.React(action, _lastReactValue), _lastReactValue.category, action == SymbolFight.ActionType.Inaction);

        // Only fights without a jinrai give Player1 doki here; ReceiveOpponentFight does the same
        // for Player2.
        if (_lastSymbolFight.jinrai == null)
        {
            // Redonne du doki à chaque fin de round en fonction du résultata
            RegenDoki(_lastSymbolFight, Player.Player1);
        }
    }

    public void FightSymbols(Symbol.SymbolType firstSymbol, Symbol.SymbolType secondSymbol, UserJinRai jinRai = null)
    {
        // The fight is numbered by the round setter's current slot.
        SymbolFight symbolFight = new SymbolFight((int)roundSetter.CurrentSlot);

        if (jinRai != null)
        {
            symbolFight.FightSymbol(firstSymbol, secondSymbol, jinRai);
        }
        else
        {
            symbolFight.FightSymbol(firstSymbol, secondSymbol);
        }

        // Kept as the previous fight, both for next turn's fallbacks and for network conversion.
        // Its EndFight event then drives FightEnded.
        _lastSymbolFight = symbolFight;
        symbolFight.EndFight += new FightSymbolHandler(FightEnded);
    }

    void FightEnded(SymbolFight fight)
    {
        if (!_jinraiPhase)
        {
			// The exchange counts as a draw only when both gesture results exist and their scores
			// are equal. If either result is missing, it is not a draw.
			DrawGameplayManager.GestureResult localGestureResult = DrawGameplayManager.GetLocalGestureResult();
			DrawGameplayManager.GestureResult remoteGestureResult = DrawGameplayManager.GetRemoteGestureResult();
			bool isDraw = (localGestureResult != null && remoteGestureResult != null) ? (localGestureResult.score == remoteGestureResult.score) : (false);
            // Each parchment plays the fight against the other side.
            percheminJ1.SetFightSymbolAnimation(fight, Player.Player2, isDraw);

            percheminJ2.SetFightSymbolAnimation(fight, Player.Player1, isDraw);

            // lance l'interprétation du résultat de chaque fight
            if (FightInterpretor.instance != null)
            {
               // Only the local Player1 fight is sent from here, with AnimationEnded as its
               // callback; the network message carries the fight index.
               FightInterpretor.instance.SendFightSymbol(fight, Player.Player1, AnimationEnded, _lastReactValue.fillingValue, _lastReactValue.category);

                if (GameManager.instance.useNetwork)
                    PhotonGameNetwork.instance.SendSymbolFightAndStats(fight.fightIndex);
            }
        }
    }

    /// <summary>
    /// FightInterpretor calls this once per side. The second call starts the next JanKenPon prompt
    /// and resets the counter for the following turn.
    /// </summary>
    void AnimationEnded()
    {
        _animationEndedCount++;

        if (_animationEndedCount == 2)
        {
            StartCoroutine(FightSystemUI.instance.JankenPonAnimation());
            _animationEndedCount = 0;
        }
    }

    /// <summary>
    /// Packs the last fight together with this side's react bar result. Enums are converted by
    /// numeric cast, so the SymbolFight and SymbolFightNetwork enums must keep matching values.
    /// </summary>
    public SymbolFightNetwork ConvertForNetwork(int fightSlot)
    {
		SymbolFightNetwork symFightListNetwork = new SymbolFightNetwork() { 
            fightIndex = _lastSymbolFight.fightIndex,
            fightSuccess = _lastSymbolFight.fightSuccess,
            fightType = ((SymbolFightNetwork.FightType)_lastSymbolFight.fightType),
            jinrai = _lastSymbolFight.jinrai,
            jinRaiSuccess = _lastSymbolFight.jinRaiSuccess,
            reactType = ((SymbolFightNetwork.ActionType)_lastSymbolFight.reactType),
            firstPlayerSymbol = _lastSymbolFight.firstPlayerSymbol,
            secondPlayerSymbol = _lastSymbolFight.secondPlayerSymbol,
            damageFactor = _lastSymbolFight.damageFactor,

            successReact = _lastReactValue.fillingValue,
            categoryReact = _lastReactValue.category
        };

        return symFightListNetwork;
    }

    /// <summary>
    /// Reverses ConvertForNetwork with the same numeric enum casts. The react values are not part
    /// of SymbolFight; they reach ReceiveOpponentFight as separate arguments.
    /// </summary>
    public SymbolFight ConvertForGame(SymbolFightNetwork fightListNetwork)
    {
		SymbolFight symFight = new SymbolFight() { 
            fightIndex = fightListNetwork.fightIndex,
            fightSuccess = fightListNetwork.fightSuccess,
            fightType = ((SymbolFight.FightType)fightListNetwork.fightType),
            jinrai = fightListNetwork.jinrai,
            jinRaiSuccess = fightListNetwork.jinRaiSuccess,
            reactType = ((SymbolFight.ActionType)fightListNetwork.reactType),
            firstPlayerSymbol = fightListNetwork.firstPlayerSymbol,
            secondPlayerSymbol = fightListNetwork.secondPlayerSymbol,
            damageFactor = fightListNetwork.damageFactor
        };

        return symFight;
    }

    /// <summary>
    /// Mirrors Fight and FightEnded for the opponent: regenerates doki when there is no jinrai,
    /// then replays the fight as Player2 with the shared AnimationEnded callback.
    /// </summary>
    public void ReceiveOpponentFight(SymbolFight symFight, float successReact, int categoryReact)
    {
        if (symFight.jinrai == null)
        {
            RegenDoki(symFight, Player.Player2);
        }

        if (FightInterpretor.instance != null)
        {
            FightInterpretor.instance.SendFightSymbol(symFight, Player.Player2, AnimationEnded, successReact, categoryReact);
        }
    }

    /// <summary>
    /// A success pays the amount for the fight type: the attack value for Benefit, the defence
    /// value for Disadvantage, the draw value for Draw. Every failure pays _dokiFail, and any other
    /// fight type pays nothing.
    /// </summary>
    void RegenDoki(SymbolFight fight, Player player)
    {
        switch (fight.fightType)
        {
            case SymbolFight.FightType.Benefit:
                if (fight.fightSuccess)
                    FighterManager.instance.Fighters[(int)player].DokiManager.RegenDoki(_dokiAtkOk, Vector3.zero, 1F);
                else
                    FighterManager.instance.Fighters[(int)player].DokiManager.RegenDoki(_dokiFail, Vector3.zero, 1F);
                break;

            case SymbolFight.FightType.Disadvantage:
                if (fight.fightSuccess)
                    FighterManager.instance.Fighters[(int)player].DokiManager.RegenDoki(_dokiDefOk, Vector3.zero, 1F);
                else
                    FighterManager.instance.Fighters[(int)player].DokiManager.RegenDoki(_dokiFail, Vector3.zero, 1F);
                break;

            case SymbolFight.FightType.Draw:
                if (fight.fightSuccess)
                    FighterManager.instance.Fighters[(int)player].DokiManager.RegenDoki(_dokiDrawOk, Vector3.zero, 1F);
                else
                    FighterManager.instance.Fighters[(int)player].DokiManager.RegenDoki(_dokiFail, Vector3.zero, 1F);
                break;
        }
    }

    /// <summary>
    /// Normal mode ends the fight and boss events offer a paid continue; other modes do nothing
    /// here.
    /// </summary>
    public void FighterKilled(SpiritAnimation animation)
    {
        if (GameMode.FightMode == GameMode.Mode.Normal)
        {
            EndFight();
        }
        else if (GameMode.FightMode == GameMode.Mode.BossEvent)
        {
            FightSystemUI.instance.TryContinue();
        }
    }

    bool _fightEnded;
    public bool IsFightEnded { get { return _fightEnded; } }

    public event System.Action FightFinished;

    /// <summary>
    /// Counts slots across rounds. With SlotRoundsNumber 3, round 2 slot 1 gives (2 - 1) * 3 + 1 =
    /// 4, and the result is cast to short.
    /// </summary>
    public short CurrentSlot { get { return (short)((roundSetter.CurrentRound - 1) * RoundSetter.SlotRoundsNumber + roundSetter.CurrentSlot); } }

    /// <summary>
    /// The flag stops JankenPonAnimation from starting more turns; the scene change follows three
    /// seconds later.
    /// </summary>
    public void EndFight()
    {
        _fightEnded = true;
        StartCoroutine(GoToP4Late(3));
    }

    /// <summary>
    /// Boss-event exit: the fight ends with no KO delay, and Phase4 loads after one second.
    /// </summary>
    public IEnumerator EndFightInstant()
    {
        FighterManager.instance.showKOTime = 0;
        FighterManager.instance.EndFight();
        TextureMemoryManager.RequestParseScene();
        yield return new WaitForSeconds(1);
        GoToP4();
    }

    /// <summary>
    /// Splits the time into a quarter, a quarter and a half. With 3 it ends the fighters after 0.75
    /// s, advances the tutorial after another 0.75 s and loads Phase4 after 1.5 s more.
    /// </summary>
    internal IEnumerator GoToP4Late(float time)
    {
        yield return new WaitForSeconds(time / 4);
        FighterManager.instance.EndFight();
        TextureMemoryManager.RequestParseScene();
        yield return new WaitForSeconds(time / 4);
        TutorialManager.TutorialNextStep("GoToP4Late");
        yield return new WaitForSeconds(time / 2);
        GoToP4();
        yield return null;
    }

    /// <summary>
    /// Raises FightFinished, then loads Phase4 through SceneLoader with the given callback, delay
    /// and state.
    /// </summary>
    public void GoToP4(System.Action<object> callback = null, float callBackDelay = 0, object userState = null)
    {
        if (FightFinished != null)
            FightFinished();

        SceneLoader.LoadSceneStatic("Phase4", callback, callBackDelay, userState);
    }

    public int iterator;

    /// <summary>
    /// Skeleton data assets applied to the spawned fighters. They must be set before
    /// InstantiateFighterz runs, and OnDestroy disposes and unloads them.
    /// </summary>
    [HideInInspector]
    public Spine.Unity.SkeletonDataAsset skeletonP1;
    [HideInInspector]
    public Spine.Unity.SkeletonDataAsset skeletonP2;

    [HideInInspector]
    public Sprite shieldSpriteP1;
    [HideInInspector]
    public Sprite hammerSpriteP1;
    [HideInInspector]
    public Sprite shieldSpriteP2;
    [HideInInspector]
    public Sprite hammerSpriteP2;

    public JinRaiAnimationManager jinraiAnimationManger;

    /// <summary>
    /// Disposes each atlas and resets its asset before unloading the skeleton data. This requires
    /// both skeletons to be assigned and Init to have created fighterz.
    /// </summary>
    void OnDestroy()
    {
        if (skeletonP1.atlasAssets != null)
        {
            for (int i = 0; i < skeletonP1.atlasAssets.Length; i++)
            {
                skeletonP1.atlasAssets[i].GetAtlas().Dispose();
                skeletonP1.atlasAssets[i].Reset();
            }
        }

        if (skeletonP2.atlasAssets != null)
        {
            for (int i = 0; i < skeletonP2.atlasAssets.Length; i++)
            {
                skeletonP2.atlasAssets[i].GetAtlas().Dispose();
                skeletonP2.atlasAssets[i].Reset();
            }
        }

		Resources.UnloadAsset(skeletonP1);
		skeletonP1 = null;

		Resources.UnloadAsset(skeletonP2);
		skeletonP2 = null;

		jinraiAnimationManger = null;

		fighterz[0] = null;
		fighterz[1] = null;
			
        instance = null;
    }
}
