/*
 * Turns each pair of fight symbols, one per player, into spirit animation actions, damage records
 * and jinrai launches. SendFightSymbol collects Player1's and Player2's symbols for the current
 * fight slot. Once both are present, DecodeFightList picks each side's action and builds its
 * animation, and TryLaunchJinrai runs 0.1 seconds later. SendSpiritAnimations(Player1) then
 * records damage through CalculateHurtPoints, starts both fighters' animations and advances the
 * slot. The action tracker, jinrai trackers and last-symbol fields are shared state between these
 * steps, and the code expects Player1's symbol to open each slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FightInterpretor : MonoBehaviour, IGoogleEvent {

    public static FightInterpretor instance;
    /// <summary>
    /// Filled once by Init from objects tagged "Player1" and "Player2", in that order.
    /// SendSpiritAnimations indexes it by the Player enum's integer value.
    /// </summary>
    private Fighterz[] playersSpirit;

    private int _playerNumber = 2;

    private int _fightDecodedNumber;

    /// <summary>
    /// One two-element array per fight slot: index 0 holds Player1's final action and index 1 holds
    /// Player2's. A new entry is added only when Player1 sends a symbol.
    /// </summary>
    private List<SpiritAnimation.Actions[]> _actionTracker;

    private List<SymbolFight> fightList;
    /// <summary>
    /// Every jinrai that succeeded for Player1, in decode order. CalculateHurtPoints reads them
    /// back in the same order through _jinraiP1IdTracker.
    /// </summary>
    private List<UserJinRai> _jinraiP1Tracker;

    private List<UserJinRai> _jinraiP2Tracker;

    public event Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;

    /// <summary>
    /// Read cursor into _actionTracker for GetNextAction. It starts at -1, so the first call
    /// returns slot 0.
    /// </summary>
    private int _currentIdTracker;
    private int _jinraiP1IdTracker;
    private int _jinraiP2IdTracker;

    private Dictionary<int, SpiritAnimation> _lastDictP1;
    private Dictionary<int, SpiritAnimation> _lastDictP2;
    public Dictionary<int, SpiritAnimation> LastDictP1 { get { return _lastDictP1; } }
    public Dictionary<int, SpiritAnimation> LastDictP2 { get { return _lastDictP2; } }

    private bool _init;

    /// <summary>
    /// Index of the fight being decoded. It keys the animation dictionaries and _actionTracker, and
    /// it advances only in SendSpiritAnimations.
    /// </summary>
    private int _fightSlot;
    #region LastSymbolFight
    private SymbolFight _lastSymbolFightP1;
    private SymbolFight _lastSymbolFightP2;
    private float _successReactP1;
    private float _successReactP2;
    private int _reactCategoryP1;
    private int _reactCategoryP2;
    #endregion
    private Action _lastCallBack;

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// Runs only on the first SendFightSymbol call because of _init. Later fights keep adding to
    /// the same lists, and the counters are not reset afterwards.
    /// </summary>
    private void Init() {
        if (playersSpirit == null) {
            playersSpirit = new Fighterz[_playerNumber];
            for (int i = 0; i < _playerNumber; i++) {
                playersSpirit[i] = GameObject.FindGameObjectWithTag("Player" + (i + 1)).GetComponent<Fighterz>();
            }
        }

        _actionTracker = new List<SpiritAnimation.Actions[]>();
        _jinraiP1Tracker = new List<UserJinRai>();
        _jinraiP2Tracker = new List<UserJinRai>();
        _currentIdTracker = -1;
        _jinraiP1IdTracker = -1;
        _jinraiP2IdTracker = -1;

        if (FighterManager.instance)
        {
            FighterManager.instance.LifeManager.Reset();
        }

        fightList = new List<SymbolFight>();
        _fightSlot = 0;
        _lastSymbolFightP1 = _lastSymbolFightP2 = null;
    }

    /// <summary>
    /// Send a fight symbol
    /// </summary>
    /// <param name="fightSymbol">Fight symbol.</param>
    /// <param name="player">Which player sent the symbol fight.</param>
    /// <param name="callBack">Fight animation callback.</param>
    /// <param name="successReact">Animation speed.</param>
    /// <param name="reactCategory">Shougeki effect or not.</param>
    public void SendFightSymbol(SymbolFight fightSymbol, Player player, Action callBack, float successReact, int reactCategory) {
        // Lazy initialization means no tracker exists until the first symbol arrives.
        if (!_init) {
            Init();
            _init = true;
        }

        if (player == Player.Player1) {
            // Only Player1 extends fightList and _actionTracker. DecodeFightList writes to
            // _actionTracker[_fightSlot], so Player1 must have sent for the current slot before
            // decoding.
            fightList.Add(fightSymbol);
            _actionTracker.Add(new SpiritAnimation.Actions[2]);

            _lastSymbolFightP1 = fightSymbol;
            _successReactP1 = successReact;
            _reactCategoryP1 = reactCategory;

        } else if (player == Player.Player2) {
            _lastSymbolFightP2 = fightSymbol;
            _successReactP2 = successReact;
            _reactCategoryP2 = reactCategory;
        }

        // Decoding waits until both symbols are stored. Whichever player sends second triggers it,
        // and that sender's callBack is the one kept for the animations.
        if (_lastSymbolFightP1 != null && _lastSymbolFightP2 != null) {
            Dictionary<int, SpiritAnimation> animsP1, animsP2;

            DecodeFightList(_lastSymbolFightP1, _lastSymbolFightP2, out animsP1, out animsP2);

            this._lastDictP1 = animsP1;
            this._lastDictP2 = animsP2;
            this._lastCallBack = callBack;
            StartCoroutine(FightSystemUI.instance.StopThunderAnim());
            // Delays the jinrai launch by 0.1 seconds, after the thunder animation has been asked
            // to stop.
            Invoke("TryLaunchJinrai", 0.1f);
        }
    }

    public void TryLaunchJinrai() {
        // Both fields are cleared by SendSpiritAnimations, so a launch that arrives after that
        // does nothing.
        if (_lastSymbolFightP1 != null && _lastSymbolFightP2 != null) {
            if (_lastSymbolFightP1.jinrai != null) {
                FightSystem.instance.TryLaunchJinRai(_lastSymbolFightP1.fightType, Player.Player1, _lastSymbolFightP1.jinrai);
            }
            if (_lastSymbolFightP2.jinrai != null) {
                FightSystem.instance.TryLaunchJinRai(_lastSymbolFightP2.fightType, Player.Player2, _lastSymbolFightP2.jinrai);
            }
        }
    }

    /// <summary>
    /// Send spirit animations, by Player. Player2 is not used as animation controller, doesnt send animation to himself...
    /// </summary>
    /// <param name="player">Player.</param>
    public void SendSpiritAnimations(Player player) {
        // Calls for Player2 are ignored. Player1's call drives both fighters from the dictionaries
        // stored at decode time.
        if (_lastSymbolFightP1 != null && _lastSymbolFightP2 != null && player == Player.Player1) {
            if (FighterManager.instance) {
                // _lastDictP1 holds a single entry per decode, so one tracker slot is consumed
                // here. This must run before _lastSymbolFightP1/P2 are cleared below, because
                // CalculateHurtPoints reads their damage factors.
                CalculateHurtPoints(_lastDictP1.Count);
            }

            if (playersSpirit != null) {
                playersSpirit[(int)Player.Player1].InitAnimation(_lastDictP1, _lastCallBack);
                playersSpirit[(int)Player.Player2].InitAnimation(_lastDictP2, _lastCallBack);
            } else {
                Debug.LogWarning("No spirits find ...");
            }

            _fightSlot++;
            _lastSymbolFightP1 = _lastSymbolFightP2 = null;
        }
    }

    /// <summary>
    /// Builds one animation per player for _fightSlot in three stages: base actions from
    /// GetSpiritAction, then draw resolution, then jinrai override. The final actions are also
    /// written into _actionTracker.
    /// </summary>
    private void DecodeFightList(SymbolFight fightSymbolP1, SymbolFight fightSymbolP2, out Dictionary<int, SpiritAnimation> animsP1, out Dictionary<int, SpiritAnimation> animsP2) {
        

        animsP1 = new Dictionary<int, SpiritAnimation>();
        animsP2 = new Dictionary<int, SpiritAnimation>();
        //SPIRIT ID !!!
        int idSpirit1 = 1;
        int idSpiritSize1 = 0;
        int idSpirit2 = 1;
        int idSpiritSize2 = 0;

        if (FighterManager.instance) {
            idSpirit1 = FighterManager.instance.Fighters[0].ChoosenSpirit.spiritId;
            idSpiritSize1 = GameManager.instance.spirits.GetFromId(FighterManager.instance.Fighters[0].ChoosenSpirit.spiritId).sizeId;
            idSpirit2 = FighterManager.instance.Fighters[1].ChoosenSpirit.spiritId;
            idSpiritSize2 = GameManager.instance.spirits.GetFromId(FighterManager.instance.Fighters[1].ChoosenSpirit.spiritId).sizeId;
        }
        

        SpiritAnimation.Actions spiritActionP1 = SpiritAnimation.Actions.Wait;
        SpiritAnimation.Actions spiritActionP2 = SpiritAnimation.Actions.Wait;
        
        spiritActionP1 = GetSpiritAction(fightSymbolP1, 0, _reactCategoryP1);
        spiritActionP2 = GetSpiritAction(fightSymbolP2, 1, _reactCategoryP2);

        _actionTracker[_fightSlot][0] = spiritActionP1;
        _actionTracker[_fightSlot][1] = spiritActionP2;

        bool equalitySucessP1 = false; //Used to increment attack speed
        bool equalitySucessP2 = false; //Used to increment attack speed

        // Reached when Player1's symbol is a Draw, and Player2 is re-evaluated alongside. A
        // successReact of 0 turns a side into AtkOk using the equality animation. A nonzero value
        // makes it Hurt, and two Hurts become two equality attacks. For example, P1 = 0 and P2 =
        // 0.7 gives P1 an equality AtkOk and P2 Hurt.
        if (spiritActionP1 == SpiritAnimation.Actions.EqNok) {
            if (_successReactP1 == 0.0f) {
                _actionTracker[_fightSlot][0] = SpiritAnimation.Actions.AtkOk;
                // Raised to 1 so any later use of this value is not left at zero.
                _successReactP1 = 1;
                equalitySucessP1 = true;
            } else {
                _actionTracker[_fightSlot][0] = SpiritAnimation.Actions.Hurt;
            }

            if (_successReactP2 == 0.0f) {
                _actionTracker[_fightSlot][1] = SpiritAnimation.Actions.AtkOk;
                _successReactP2 = 1;
                equalitySucessP2 = true;
            } else {
                _actionTracker[_fightSlot][1] = SpiritAnimation.Actions.Hurt;
            }

            if (_actionTracker[_fightSlot][1] == SpiritAnimation.Actions.Hurt && _actionTracker[_fightSlot][0] == SpiritAnimation.Actions.Hurt) {
                _actionTracker[_fightSlot][0] = SpiritAnimation.Actions.AtkOk;
                _actionTracker[_fightSlot][1] = SpiritAnimation.Actions.AtkOk;
                equalitySucessP1 = equalitySucessP2 = true;
            }

            spiritActionP1 = _actionTracker[_fightSlot][0];
            spiritActionP2 = _actionTracker[_fightSlot][1];
        }

        animsP1.Add(_fightSlot, GetAnimation(idSpirit1, idSpiritSize1, _actionTracker[_fightSlot][0], 0, _successReactP1, equalitySucessP1));
        animsP2.Add(_fightSlot, GetAnimation(idSpirit2, idSpiritSize2, _actionTracker[_fightSlot][1], 0, _successReactP2, equalitySucessP2));
        
        //Check if there is a jinrai fight
        if (fightSymbolP1.jinRaiSuccess) {
            var jinraiCat = GameManager.instance.JinraisItems.GetCategory(fightSymbolP1.jinrai.jinRaiId);
            if (jinraiCat != JinRaiCategory.None) {
                //Attack
                if (jinraiCat == JinRaiCategory.Attack) {
                    spiritActionP1 = SpiritAnimation.Actions.JinRaiAtk;
                    // The defender blocks only if its own symbol succeeded; otherwise it is hurt.
                    if (fightSymbolP2.fightSuccess) {
                        spiritActionP2 = SpiritAnimation.Actions.Def;
                    } else {
                        spiritActionP2 = SpiritAnimation.Actions.Hurt;
                    }
                } else if (jinraiCat == JinRaiCategory.Defense || jinraiCat == JinRaiCategory.Magic) {
                    spiritActionP2 = SpiritAnimation.Actions.Wait;
                    if (jinraiCat == JinRaiCategory.Defense) {
                        spiritActionP1 = SpiritAnimation.Actions.JinRaiDef;
                    } else {
                        spiritActionP1 = SpiritAnimation.Actions.JinRaiMag;
                    }
                }

                // The entry is recorded only when the category is known, and it must stay in step
                // with the JinRai actions written to _actionTracker.
                _jinraiP1Tracker.Add(fightSymbolP1.jinrai);
            }

        } else if (fightSymbolP2.jinRaiSuccess) {
            var jinraiCatP2 = GameManager.instance.JinraisItems.GetCategory(fightSymbolP2.jinrai.jinRaiId);

            if (jinraiCatP2 == JinRaiCategory.Attack) {
                spiritActionP2 = SpiritAnimation.Actions.JinRaiAtk;
                if (fightSymbolP1.fightSuccess) {
                    spiritActionP1 = SpiritAnimation.Actions.Def;
                } else {
                    spiritActionP1 = SpiritAnimation.Actions.Hurt;
                }
            } else if (jinraiCatP2 == JinRaiCategory.Defense || jinraiCatP2 == JinRaiCategory.Magic) {
                spiritActionP1 = SpiritAnimation.Actions.Wait;
                if (jinraiCatP2 == JinRaiCategory.Defense) {
                    spiritActionP2 = SpiritAnimation.Actions.JinRaiDef;
                } else {
                    spiritActionP2 = SpiritAnimation.Actions.JinRaiMag;
                }
            }

            // Added whenever Player2's jinrai succeeded, regardless of category.
            _jinraiP2Tracker.Add(fightSymbolP2.jinrai);
        }

        //Jinrai used
        if (fightSymbolP1.jinRaiSuccess || fightSymbolP2.jinRaiSuccess) {
            //Replace animations with jinrai
            if (fightSymbolP1.jinRaiSuccess) {
                animsP1[_fightSlot] = GetAnimation(idSpirit1, idSpiritSize1, spiritActionP1, _jinraiP1Tracker[_jinraiP1Tracker.Count - 1].jinRaiId, 0.5f, false);
                if (checkGoogleEvent != null) {
                    // Reports a jinrai use with a count of 1, and only for Player1.
                    checkGoogleEvent(GoogleEvents.GoogleEventType.JinraiUsed, 1);
                }
            } else {
                animsP1[_fightSlot] = GetAnimation(idSpirit1, idSpiritSize1, spiritActionP1, 0, 0.5f);
            }

            if (fightSymbolP2.jinRaiSuccess && !fightSymbolP1.jinRaiSuccess) {
                animsP2[_fightSlot] = GetAnimation(idSpirit2, idSpiritSize2, spiritActionP2, _jinraiP2Tracker[_jinraiP2Tracker.Count - 1].jinRaiId, 0.5f, false);
            } else {
                animsP2[_fightSlot] = GetAnimation(idSpirit2, idSpiritSize2, spiritActionP2, 0, 0.5f);
            }

            // Overwrites the tracker so the damage calculation sees the jinrai actions.
            _actionTracker[_fightSlot][0] = spiritActionP1;
            _actionTracker[_fightSlot][1] = spiritActionP2;
        }
    }

    /// <summary>
    /// Fetches the inventory animation and may change the cycle count of its Atk entry. The cycles
    /// list is replaced with a fresh copy before writing, so the change goes to a new list rather
    /// than the one the animation arrived with.
    /// </summary>
    private SpiritAnimation GetAnimation(int spiritId, int spiritSizeId, SpiritAnimation.Actions spiritAction, int jinRaiId = 0,float successReact = .5f , bool equality = false) {
        // Equality fights always request the EqOk animation, whatever action was passed in.
        SpiritAnimation animation = GameManager.instance.animationsInventory.GetAnimation(spiritId, spiritSizeId, (equality) ? SpiritAnimation.Actions.EqOk : spiritAction, jinRaiId);
        if (equality) {
            int idAtk = animation.animationsType.FindIndex(a => a == SpiritAnimation.Animations.Atk);
            int[] array = animation.cycles.ToArray();
            animation.cycles = new List<int>();
            animation.cycles.AddRange(array);
            // An equality attack plays its Atk part exactly once.
            animation.cycles[idAtk] = 1;
        } else {
            if (spiritAction == SpiritAnimation.Actions.AtkOk) {
                int idAtk = animation.animationsType.FindIndex(a => a == SpiritAnimation.Animations.Atk);
                int[] array = animation.cycles.ToArray();
                animation.cycles = new List<int>();
                animation.cycles.AddRange(array);
                // Attack length scales with reaction quality. With 4 base cycles, successReact 0.5
                // gives floor(2)+1 = 3 cycles, 0 gives 1 cycle, and 1 gives 5 cycles.
                animation.cycles[idAtk] = Mathf.FloorToInt((float)animation.cycles[idAtk] * successReact) + 1;
            }
        }

        return animation;
    }

    /// <summary>
    /// Maps a symbol's fight type and success to an action. React categories 2 and 3 pick the
    /// Shougeki variants. A fight type not listed here leaves the action at Wait.
    /// </summary>
    private SpiritAnimation.Actions GetSpiritAction(SymbolFight fight, int player, int categoryReact) {
        var action = SpiritAnimation.Actions.Wait;

        switch (fight.fightType) {
            #region Benefit
            case SymbolFight.FightType.Benefit:
                if (fight.fightSuccess) {
                    if (categoryReact == 3 || categoryReact == 2) {
                        action = SpiritAnimation.Actions.ShougekiAtk;
                    } else {
                        action = SpiritAnimation.Actions.AtkOk;
                    }
                } else {
                    action = SpiritAnimation.Actions.AtkNok;
                }

                break;

            #endregion

            #region Disadvantage
            case SymbolFight.FightType.Disadvantage:
                if (fight.fightSuccess) {
                    if (categoryReact == 3 || categoryReact == 2) {
                        action = SpiritAnimation.Actions.ShougekiDef;
                    } else {
                        action = SpiritAnimation.Actions.Def;
                    }
                } else {
                    action = SpiritAnimation.Actions.Hurt;
                }
                break;
            #endregion

            #region Draw
            // A draw yields EqNok whether or not the symbol succeeded. DecodeFightList then
            // settles it from the reaction values.
            case SymbolFight.FightType.Draw:
                if (fight.fightSuccess) {
                    action = SpiritAnimation.Actions.EqNok;
                } else {
                    action = SpiritAnimation.Actions.EqNok;
                }
                break;
            #endregion
        }

        return action;
    }

    /// <summary>
    /// Returns the tracker's own array, not a copy, or null when the slot is beyond the list. With
    /// setCurrentTracker, a following GetNextAction continues from slot + 1.
    /// </summary>
    public SpiritAnimation.Actions[] GetAction(int slot, bool setCurrentTracker = false) {
        if (slot < _actionTracker.Count) {
            if (setCurrentTracker) {
                _currentIdTracker = slot;
            }
            return _actionTracker[slot];
        } else {
            return null;
        }
    }

    public SpiritAnimation.Actions[] GetNextAction() {
        // Returns null once the cursor sits on the last slot, and otherwise pre-increments it.
        if (_currentIdTracker == _actionTracker.Count - 1) {
            return null;
        } else {
            return _actionTracker[++_currentIdTracker];
        }
    }

    public void ResetTracker() {
        // Sets the cursor to 0 rather than -1, so the next GetNextAction returns slot 1.
        _currentIdTracker = 0;
    }

    /// <summary>
    /// Runs animationCount iterations, with the loop index itself unused. Each iteration takes the
    /// next tracked action pair and consumes one jinrai entry per side whose action name contains
    /// "JinRai". It then passes both actions, damage factors, jinrais and the symbol types at
    /// FightSystem's current slot to the life manager.
    /// </summary>
    private void CalculateHurtPoints(int animationCount) {
        for (int i = _fightSlot - animationCount, n = _fightSlot; i < n; i++) {
            SpiritAnimation.Actions[] currentAction = GetNextAction();

            UserJinRai jinraiP1 = null;
            UserJinRai jinraiP2 = null;
            if (currentAction[0].ToString().Contains("JinRai")) {
                jinraiP1 = _jinraiP1Tracker[++_jinraiP1IdTracker];
            }
            if (currentAction[1].ToString().Contains("JinRai")) {
                jinraiP2 = _jinraiP2Tracker[++_jinraiP2IdTracker];
            }

            // A double Tap advances both jinrai cursors without reading an entry.
            if (currentAction[0] == SpiritAnimation.Actions.Tap && currentAction[1] == SpiritAnimation.Actions.Tap) {
                _jinraiP1IdTracker++;
                _jinraiP2IdTracker++;
            }

            Symbol.SymbolType _symb1Type = Symbol.SymbolType.None;
            Symbol.SymbolType _symb2Type = Symbol.SymbolType.None;

            _symb1Type = fightList[(int)FightSystem.instance.CurrentSlot].firstPlayerSymbol;
            _symb2Type = fightList[(int)FightSystem.instance.CurrentSlot].secondPlayerSymbol;

   
            FighterManager.instance.LifeManager.SaveHurt(currentAction[0], currentAction[1], _lastSymbolFightP1.damageFactor, _lastSymbolFightP2.damageFactor, jinraiP1, jinraiP2, _symb1Type, _symb2Type);

        }
        // Clears the pending symbols; SendSpiritAnimations clears them again after starting the
        // animations.
        _lastSymbolFightP1 = null;
        _lastSymbolFightP2 = null;
    }

    void OnDestroy() {
        instance = null;
    }

    public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
    {
        // Always reports the event as completed, whatever type is asked.
        return true;
    }

}
