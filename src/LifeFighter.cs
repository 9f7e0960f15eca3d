/*
 * Tracks one fighter's health and the per-slot combat bookkeeping around it. Damage queued for a
 * fight slot is played out as a series of hits, combo counters and JinRai effects are recorded per
 * slot, and a defense countdown is kept. After construction, every health change goes through the
 * CurrentLifePoints setter, which clamps the value, updates the player's health bar and raises the
 * death and life-changed events. Combo and JinRai changes are only made while StartSaving has set
 * a slot index different from the last one passed to EndSaving; Reset closes that gate by setting
 * both to -1. Damage over time runs at each slot end through the RoundSetter subscription made in
 * the constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

/**
 * @brief This class manages the life of a fighter.
 */
public class LifeFighter : Handicapable
{
	// The player associated to the life points.
	protected Fighter      _player;

	// The maximum life points.
	private int            _lifeMax;

	// The current life points.
    private float          _currentLifePoints;

    // The current number of damage points remaining.
    private int            _currentHurtCount;

    // The final damage points.
    private float          _finalHurtPercent;

    // The normal damage points.
    private float          _normalHurtPoints;
    /// <summary>
    /// Share of a multi-hit damage sequence dealt on the last hit, computed by AssignDamagePoints;
    /// it is the whole amount when there is only one hit.
    /// </summary>
    private float          _finalHurtPoints;

    // Dictionary with the fight slot id associated to the number of damage points.
    private Dictionary<int, int>   _hurtSlotDictionary;

    // Dictionary with the fight slot id associated to the number of combo points.
    private Dictionary<int, int>   _comboSlotDictionary;

    // Dictionary with the fight slot id associated to the number of sub combo points.
    private Dictionary<int, int>   _subComboSlotDictionary;

    // Dictionary with the fight slot id associated to the JinRai.
    private Dictionary<int, JinRai> _jinraiSlotDictionary;

    /// <summary>
    /// Run by NextHurt after every hit with the player, the amount, the point state and a first-hit
    /// flag; the constructor sets it to DamageComebackNormal.
    /// </summary>
    public IHandicap damageComeback;
    /// <summary>
    /// Run with null arguments by OnSlotEnded at the end of every fight slot; the constructor sets
    /// it to DamagesOnTimeNormal.
    /// </summary>
    public IHandicap damageOnTime;

    // The combo.
    private int                      _comboIncrement;

    // The combo power.
    private int                      _comboPowerIncrement;

    /// <summary>
    /// Written by the opponent's SaveLastAction, not by this instance; Reset sets it back to Wait.
    /// </summary>
    private SpiritAnimation.Actions  _lastOpponentAction;

    /// <summary>
    /// Slot opened by StartSaving; combo and JinRai changes only happen while it differs from
    /// _lastFightSlot.
    /// </summary>
    private int _curFightSlot;
    /// <summary>
    /// Slot closed by EndSaving; once it equals _curFightSlot, further combo and JinRai calls do
    /// nothing.
    /// </summary>
    private int _lastFightSlot;

    /// <summary>
    /// Number of hits in the current damage sequence, set by StartHurt and used by
    /// AssignDamagePoints to split the damage.
    /// </summary>
    private int  _maxHurtTime;

    /// <summary>
    /// Remaining slots of an active defense JinRai, or -1 when none is active; set by SetJinraiSlot
    /// and counted down by CheckDefenseEnded.
    /// </summary>
    private int _defenseSlotCount;

    /// <summary>
    /// Reads the maximum health from the stats manager and starts at full health. It subscribes to
    /// slotEnded, so damage over time runs for every slot from then on.
    /// </summary>
    public LifeFighter(Fighter playerM, float finalHurtPercent)
    {
        _player = playerM;
        _defenseSlotCount = -1;
        _lifeMax = GameManager.instance.statsManager.GetFinalHealth(_player.Player);
        if (_player.barAnimator)
        {
            _player.barAnimator.InitMaxLife(_lifeMax, true);
        }
        _currentLifePoints = _lifeMax;
        _finalHurtPercent = finalHurtPercent;
        base.Awake();
        damageComeback = new DamageComebackNormal();
        damageOnTime = new DamagesOnTimeNormal();
        // The subscription is never removed here, so the RoundSetter keeps this instance
        // reachable.
        RoundSetter.instance.slotEnded += OnSlotEnded;
        Reset();
    }

    /**
	 * Event to signal that the fighter has been killed.
	 */
    public event AnimationEventHandler fighterKilled;

    /**
     * Event to signal that the fighter's defense has been cut.
     */
    public event System.Action defenseImpact;

    /// <summary>
    /// Raised when a defense ends: on death, when a new defense JinRai replaces an active one, or
    /// when CheckDefenseEnded finds no defense slots left.
    /// </summary>
    public event System.Action defenseEnded;
    /// <summary>
    /// Raised after a health change only while the fighter is still above zero; a killing blow
    /// raises fighterKilled instead.
    /// </summary>
    public event System.Action lifeChanged;

    /// <summary>
    /// Action most recently stored here by the opponent's SaveLastAction.
    /// </summary>
    public SpiritAnimation.Actions LastOpponentAction
    {
        get
        {
            return _lastOpponentAction;
        }
    }

    /**
	 * Get or set the current life points.
	 */
    protected float CurrentLifePoints
    {
        get
        {
            return _currentLifePoints;
        }
        set
        {
            // Once health has reached zero, only an increase gets through; further damage to a
            // dead fighter is ignored, so death is signalled only once.
            if (_currentLifePoints > 0f || value > _currentLifePoints)
            {
                // True when the new value is higher, which means healing, despite the variable
                // name.
                bool attack = _currentLifePoints < value;
                // The bar gets the unclamped change: going from 10 to -5 reports 15 damage even
                // though health stops at 0.
                float d = Mathf.Abs(_currentLifePoints - value);

                _currentLifePoints = Mathf.Clamp(value, 0, _lifeMax);

                // Any result below 1 counts as death, so health never rests between 0 and 1; the
                // invincibility tutorial question keeps the fighter at 1 instead.
                if (_currentLifePoints < 1)
                {
                    if (TutorialManager.TutorialQuestion("PlayerIsInvicible"))
                    {
                        _currentLifePoints = 1;
                    }
                    else
                    {
                        _currentLifePoints = 0f;
                    }
                }

                if (_player.barAnimator)
                {
                    if (attack)
                    {
                        _player.barAnimator.SetHealPoint(d);
                    }
                    else
                    {
                        _player.barAnimator.SetDamagePoint(d, true);
                    }
                }

                // If it is dead.
                if (_currentLifePoints < 1 && fighterKilled != null)
                {
                    // Picks the KO animation by trying this spirit's own animation first, then a
                    // generic one for its size id, then any generic KO animation.
                    AnimationInventory animationInventory = GameManager.instance.animationsInventory.list.Find(aI => aI.userSpiritId == _player.ChoosenSpirit.spiritId && aI.action == SpiritAnimation.Actions.Ko);
                    if (animationInventory == null)
                    {
                        animationInventory = GameManager.instance.animationsInventory.list.Find(aI => (aI.userSpiritId == -1 && (aI.spiritSizeId == GameManager.instance.spirits.GetFromId(_player.ChoosenSpirit.spiritId).sizeId) && aI.action == SpiritAnimation.Actions.Ko));
                    }
                    if (animationInventory == null)
                    {
                        animationInventory = GameManager.instance.animationsInventory.list.Find(aI => (aI.userSpiritId == -1 && aI.action == SpiritAnimation.Actions.Ko));
                    }

                    // The defense is ended before the death event so its listeners run before the
                    // KO handling.
                    if (defenseEnded != null)
                    {
                        defenseEnded();
                    }
                    fighterKilled(GameManager.instance.spiritAnimations.GetFromId(animationInventory.animationId));
                }

                if (lifeChanged != null && _currentLifePoints > 0)
                {
                    lifeChanged();
                }
            }
        }
    }

    /// <summary>
    /// Maximum health, from the stats manager or the last SetMaxLife call.
    /// </summary>
    public int LifeMax
    {
        get
        {
            return _lifeMax;
        }
    }

    /// <summary>
    /// Public read-only access to current health; the settable property is protected.
    /// </summary>
    public float pCurrentLifePoints
    {
        get
        {
            return _currentLifePoints;
        }
    }

    /// <summary>
    /// Health as a percentage of the maximum, from 0 to 100: 50 out of 200 gives 25.
    /// </summary>
    public float CurrentPercentLifePoints
    {
        get
        {
            return _currentLifePoints / _lifeMax * 100f;
        }
    }
    /**
	 * The combo.
	 */
    public int ComboIncrement
    {
        get
        {
            return _comboIncrement;
        }
    }
    /**
	 * The combo power.
	 */
    public int ComboPowerIncrement
    {
        get
        {
            return _comboPowerIncrement;
        }
    }
    /**
	 * Return the dictionary with the fight slot id associated to the number of damage points.
	 */
    public Dictionary<int, int> HurtSlotDictionary
    {
        get
        {
            return _hurtSlotDictionary;
        }
    }

    /// <summary>
    /// Gets the JRA at the specified slot.
    /// </summary>
    /// <returns>The JRA or null if no JRA affected this slot.</returns>
    /// <param name="slotId">The slot identifier.</param>
    public JinRai GetJinRai(int slotId)
    {
        // Slots with no JinRai give null; a slot set to null by SetJinraiSlot also gives null.
        if (_jinraiSlotDictionary.ContainsKey(slotId))
        {
            return _jinraiSlotDictionary[slotId];
        }
        return null;
    }

    /// <summary>
    /// TryGetValue leaves result at 0 for an unrecorded slot, so missing slots read as no combo.
    /// </summary>
    public int GetComboAt(int fightSlot)
    {
        int result;
        _comboSlotDictionary.TryGetValue(fightSlot, out result);
        return result;
    }

    /// <summary>
    /// As with GetComboAt, an unrecorded slot gives 0.
    /// </summary>
    public int GetSubComboAt(int fightSlot)
    {
        int result;
        _subComboSlotDictionary.TryGetValue(fightSlot, out result);
        return result;
    }

    /// <summary>
    /// Applies the JinRai's stat modifiers for this level, one to this player and one to the
    /// adversary, and may raise the JinRai's handicap. Nothing happens outside an open saving slot.
    /// </summary>
    public void ApplyJinrai(JinRai jinrai, int level)
    {
        if (_curFightSlot != _lastFightSlot)
        {
            StatModifier playerModif = jinrai.GetStatModifier(level);
            playerModif.ResetApplication();
            // A modifier already applied in the current fight slot is not applied again.
            if (playerModif.AppliedSlot != FightSystem.instance.CurrentSlot)
            {
                Debug.Log("Apply JinRai fight slot : " + _curFightSlot);
                // A handicap needs a non-empty type name and no cure active for this player.
                if (jinrai.handicapType != null && jinrai.handicapType != string.Empty && !HandicapMgr.Instance.CheckCure(_player.Player))
                {
                    // Both handicap instances are built by reflection from the type name; the
                    // second uses the same name with Handicap replaced by Normal.
                    IHandicap newHandicap = System.Activator.CreateInstance(System.Type.GetType(jinrai.handicapType)) as IHandicap;
                    IHandicap normalCopyHandicap = System.Activator.CreateInstance(System.Type.GetType(("" + jinrai.handicapType).Replace("Handicap", "Normal"))) as IHandicap;
                    // Handicap parameters are indexed by level - 1, so levels start at 1 and must
                    // stay within the parameter list.
                    if (newHandicap.Init(jinrai.handicapParametters[level - 1].Split(','), jinrai.GetHandicapDuration(level), _player.Player))
                    {
                        HandicapMgr.Instance.ExecuteHandicapLate();

                        // On affiche l'icone sur la bar de l'adversaire
                        FighterManager.instance.Fighters[(int)_player.Player.GetAdversary()].barAnimator.HandicapRaises(jinrai.handicapType, true, newHandicap.GetDescription(), jinrai.GetHandicapDuration(level));
                    }

                    // Both handicaps are raised even when Init returned false; only the late
                    // execution and the icon depend on Init succeeding.
                    HandicapMgr.Instance.RaiseHandicap(new System.Collections.Generic.List<IHandicap>() { normalCopyHandicap, newHandicap }, true, jinrai.GetHandicapDuration(level), _player.Player);
                }

                playerModif.Apply(_player.Player, _curFightSlot);
            }

            StatModifier opponentModif = jinrai.GetOpponentStatModifier(level);
            opponentModif.ResetApplication();
            if (opponentModif.AppliedSlot != FightSystem.instance.CurrentSlot)
            {
                Debug.Log("Apply JinRai opponent fight slot : " + _curFightSlot);
                opponentModif.Apply(_player.Player.GetAdversary(), _curFightSlot);
            }
        }
    }

    /**
	 * Begin the save.
	 * @param fightIndex The fight index related to the slot.
	 */
    public void StartSaving(int fightIndex)
    {
        // Opens the gate used by the combo and JinRai methods, unless fightIndex equals the slot
        // last passed to EndSaving.
        _curFightSlot = fightIndex;
    }
    /**
	 * End the save.
	 * @param fightIndex The fight index related to the slot.
	 */
    public void EndSaving(int fightIndex)
    {
        // Closes the gate when given the same index that StartSaving received.
        _lastFightSlot = fightIndex;
    }
    /**
	 * Reset combos and damage dictionaries at the start of the first round.
	 */
    public void Reset()
    {
        // New dictionaries discard every slot's recorded damage, combos and JinRai.
        _hurtSlotDictionary = new Dictionary<int, int>();
        _comboSlotDictionary = new Dictionary<int, int>();
        _subComboSlotDictionary = new Dictionary<int, int>();
        _jinraiSlotDictionary = new Dictionary<int, JinRai>();
        _comboIncrement = 0;
        _comboPowerIncrement = 0;
        // Setting both slots to -1 leaves the gate closed until StartSaving is called with another
        // index.
        _curFightSlot = -1;
        _lastFightSlot = -1;
        _lastOpponentAction = SpiritAnimation.Actions.Wait;
    }

    /// <summary>
    /// The slot number is ignored; damage over time runs the same way at every slot end.
    /// </summary>
    private void OnSlotEnded(int slot)
    {
        damageOnTime.Execute(null, this);
    }
    /**
	 * Set the maximum life.
	 * @param maxLife The maximum life.
	 */
    public void SetMaxLife(int maxLife)
    {
        // Keeps the same fraction of health: 50 of 100 becomes 75 when the maximum becomes 150.
        float percent = (float)_currentLifePoints / (float)_lifeMax;
        _lifeMax = maxLife;
        if (_player.barAnimator)
        {
            _player.barAnimator.InitMaxLife(_lifeMax, false);
        }
        // Goes through the setter, so the bar, death and life-changed handling all run; a fighter
        // already at 0 stays there.
        CurrentLifePoints = Mathf.Round(_lifeMax * percent);
    }

    public void AddCurrentLife(float lifePoints, bool percent = true, bool displayHit = true)
    {
        // With percent set, the amount is a rounded share of the maximum: 15 with a maximum of 200
        // adds 30. Negative values deal damage.
        if(percent)lifePoints = Mathf.Round(_lifeMax * lifePoints / 100f);
        CurrentLifePoints += lifePoints;
        if (displayHit)
        {
            // Positive amounts show as healing; zero and negative amounts show as damage.
            ComboManager.PointState pointState = lifePoints > 0 ? ComboManager.PointState.Heal : ComboManager.PointState.Damage;
            ComboManager.Instance.InstantiatePoint(Mathf.Abs(lifePoints), CurrentCamera.Camera.WorldToScreenPoint(_player.fighterGo.GetComponent<SkeletonUtility>().GetBoneTransform("Particle_Head").position), pointState, Vector3.down, Screen.height / 2f, _player.Player);
        }
    }

    /// <summary>
    /// Resets the bar to full, then shows the health already lost as damage so the bar matches the
    /// current health.
    /// </summary>
    public void InitLifeRound()
    {
        if (_player.barAnimator)
        {
            _player.barAnimator.InitMaxLife(_lifeMax, true);
            _player.barAnimator.SetDamagePoint(_lifeMax - _currentLifePoints, false);
        }
    }

    /**
	 * Assign the damages points according to the damages variation percentage.
	 * @param hurtPoints The damage points.
	 */
    private void AssignDamagePoints(int hurtPoints)
	{
        // A single damage point is treated as none.
        if (hurtPoints == 1) hurtPoints = 0;
		float fHurtPoints = (float)hurtPoints;
        // The last hit gets an equal share raised by _finalHurtPercent and the rest is split
        // evenly over the other hits. With 100 points, 4 hits and 20 percent, the last hit deals
        // 25 * 1.2 = 30 and the other three deal 70 / 3, about 23.33 each, so the total stays at
        // 100. Negative points give negative shares, which heal.
        if (_maxHurtTime > 1)
        {
            _finalHurtPoints = (fHurtPoints / _maxHurtTime) * (1f + (_finalHurtPercent / 100f));
            fHurtPoints -= _finalHurtPoints;
            _normalHurtPoints = fHurtPoints / (_maxHurtTime - 1);
        }
        else
        {
            _finalHurtPoints = fHurtPoints;
        }
    }

    /// <summary>
    /// Starts a sequence of hurtTimes hits for the damage recorded at hurtIndex and plays the first
    /// one. It returns true when the sequence is over: at once if the slot has no recorded damage,
    /// or if hurtTimes is 0.
    /// </summary>
    public bool StartHurt(int hurtIndex, int hurtTimes, System.Action callBack)
    {
        int hurtPoints;
        bool slot_founded = _hurtSlotDictionary.TryGetValue(hurtIndex, out hurtPoints);
        if (slot_founded)
        {
            if (_player.Player == Player.Player1)
            {
                ComboManager.Instance.BreakSubCombo(true);
            }

            _maxHurtTime = hurtTimes;
            _currentHurtCount = _maxHurtTime;
            // The first hit goes through NextHurt like the rest; callers keep calling NextHurt
            // until it returns true.
            return NextHurt(hurtIndex, _maxHurtTime, callBack);
        }
        return true;
    }

    /// <summary>
    /// Plays one hit of the current sequence and returns true once all hits are done. The last hit
    /// deals _finalHurtPoints and every earlier hit deals _normalHurtPoints.
    /// </summary>
    public bool NextHurt(int hurtIndex, int maxHurtTime, System.Action callBack)
    {
        bool end = false;

        if (_currentHurtCount > 0)
        {
            int hurtPoints;
            bool slot_founded = _hurtSlotDictionary.TryGetValue(hurtIndex, out hurtPoints);
            if (slot_founded)
            {
                // The count only goes down when the slot has recorded damage; a slot with 0
                // recorded damage still uses up a hit but deals nothing.
                _currentHurtCount--;
            }
            if (slot_founded && hurtPoints != 0)
            {
                // For Player2, positive damage triggers the callback before the hit is applied.
                if (_player.Player == Player.Player2 && hurtPoints > 0 && callBack != null)
                {
                    callBack();
                }
                // The split is recomputed on every hit from the same inputs, so each hit gets the
                // same values.
                AssignDamagePoints(hurtPoints);
                ComboManager.PointState pointState;
                if (_currentHurtCount == 0)
                {
                    // The final hit shows as a critical at the attack bone, or as healing at the
                    // head when the amount is negative.
                    CurrentLifePoints -= _finalHurtPoints;
                    if (_finalHurtPoints < 0)
                    {
                        pointState = ComboManager.PointState.Heal;
                        ComboManager.Instance.InstantiatePoint(Mathf.Abs(_finalHurtPoints), CurrentCamera.Camera.WorldToScreenPoint(_player.fighterGo.GetComponent<SkeletonUtility>().GetBoneTransform("Particle_Head").position), pointState, Vector3.up, Screen.height / 20f, _player.Player);
                    }
                    else
                    {
                        pointState = ComboManager.PointState.Critic;
                        ComboManager.Instance.InstantiatePoint(Mathf.Abs(_finalHurtPoints), CurrentCamera.Camera.WorldToScreenPoint(_player.fighterGo.GetComponent<SkeletonUtility>().GetBoneTransform("Attack_Particle").position), pointState, Vector3.down, Screen.height / 2f, _player.Player);
                    }

                    damageComeback.Execute(new object[] { _player.Player, _finalHurtPoints, pointState, false }, this);
                }
                else
                {
                    CurrentLifePoints -= _normalHurtPoints;
                    if (_normalHurtPoints < 0)
                    {
                        pointState = ComboManager.PointState.Heal;
                        ComboManager.Instance.InstantiatePoint(Mathf.Abs(_normalHurtPoints), CurrentCamera.Camera.WorldToScreenPoint(_player.fighterGo.GetComponent<SkeletonUtility>().GetBoneTransform("Particle_Head").position), pointState, Vector3.up, Screen.height / 20f, _player.Player);
                    }
                    else
                    {
                        pointState = ComboManager.PointState.Damage;
                        ComboManager.Instance.InstantiatePoint(Mathf.Abs(_normalHurtPoints), CurrentCamera.Camera.WorldToScreenPoint(_player.fighterGo.GetComponent<SkeletonUtility>().GetBoneTransform("Attack_Particle").position), pointState, Vector3.down, Screen.height / 2f, _player.Player);
                    }
                    // The last argument is true only for the first hit: after the decrement, count
                    // + 1 equals maxHurtTime just once.
                    damageComeback.Execute(new object[] { _player.Player, _normalHurtPoints, pointState, maxHurtTime == _currentHurtCount + 1 }, this);
                }
                if (defenseImpact != null)
                {
                    defenseImpact();
                }
            }
            // A completed sequence of positive damage against Player2 adds one to the shared
            // combo.
            if (_currentHurtCount == 0 && _player.Player == Player.Player2 && hurtPoints > 0)
            {
                ComboManager.Instance.AddCombo(1);
            }
        }
        if (_currentHurtCount == 0)
        {
            end = true;
        }

        return end;
    }

    /// <summary>
    /// Deals damage directly with the given point state; non-positive amounts are ignored, so this
    /// never heals.
    /// </summary>
    public void MakeDamages(float damagesPoints, ComboManager.PointState state, bool firstHit)
    {
        if (damagesPoints <= 0) return;
        CurrentLifePoints -= damagesPoints;
        ComboManager.Instance.InstantiatePoint(damagesPoints, CurrentCamera.Camera.WorldToScreenPoint(_player.fighterGo.GetComponent<SkeletonUtility>().GetBoneTransform("Particle_Head").position), state, Vector3.down, Screen.height / 2f, _player.Player);
    }

    /**
	 * Get the JinRai bonus.
	 * @param jinrai The user jinrai.
	 * @param healBonus The returned heal bonus.
     * @param defBonus The returned defense bonus.
     * @param atkBonus The returned attack bonus.
     * @param player
     * @param playerFactor The factor of the number of players
	 */
    public static void GetJinRaiBonus(UserJinRai jinrai, Fighter fighter, out int healBonus, out int defBonus, out int atkBonus, Player player, float playerFactor)
    {
        // All three bonuses default to 0 and at most one is set, chosen by the JinRai type's
        // category.
        healBonus = defBonus = atkBonus = 0;
        if (jinrai != null)
        {
            JinRai info = GameManager.instance.JinraisItems.GetFromId(jinrai.jinRaiId);
            if (info != null)
            {
                int power = info.GetPower(jinrai.level);
                JinRaiCategory jinRaiCategory = GameManager.instance.JinraiTypes.GetFromId(info.typeId).category;
                if (jinRaiCategory == JinRaiCategory.Magic)
                {
                    healBonus = power;
                }
                else if (jinRaiCategory == JinRaiCategory.Defense)
                {
                    defBonus = power;
                    StatModifier statModifier = info.GetStatModifier(jinrai.level);
                    // For defense, the modifier's defense is also scaled by playerFactor and
                    // rounded: power 40 with factor 1.5 gives 60.
                    statModifier.defModifier = Mathf.RoundToInt(defBonus * playerFactor);
                }
                else if (jinRaiCategory == JinRaiCategory.Attack)
                {
                    atkBonus = power;
                }
            }
            else
            {
                Debug.LogError("Jinrai not found...");
            }
        }
    }

    /// <summary>
    /// Delegates to the stats manager, which works out the power for this player and JinRai type.
    /// </summary>
    public static int GetJinRaiPower(Player player, int jinraiType)
    {
        return GameManager.instance.statsManager.GetModifiedJinraiPower(player, jinraiType);
    }

    /// <summary>
    /// Records the JinRai for a slot, replacing any earlier one. With bonusDef of at least 0 and a
    /// type id of 2, it also starts a defense countdown.
    /// </summary>
    public void SetJinraiSlot(JinRai jr, int level, int slot, int bonusDef = -1)
    {
        if (_jinraiSlotDictionary.ContainsKey(slot) == false)
        {
            _jinraiSlotDictionary.Add(slot, jr);
        }
        else
        {
            _jinraiSlotDictionary[slot] = jr;
        }

        if (bonusDef >= 0 && jr != null && jr.typeId == 2)
        {
            // An active defense is ended before the new one starts its countdown.
            if (_defenseSlotCount != -1 && defenseEnded != null)
            {
                defenseEnded();
            }
            _defenseSlotCount = jr.GetStatModifier(level).fightSlotEnd;
        }
    }
    /**
	 * Add one to the combo.
	 */
    public void AddComboIncrement()
    {
        // Only counts while a saving slot is open. Power starts at the second increment: three
        // calls give a combo of 3 and a power of 2.
        if (_curFightSlot != _lastFightSlot)
        {
            _comboIncrement++;
            if (_comboIncrement >= 2)
            {
                _comboPowerIncrement++;
            }
        }
    }
    /**
	 * Reset the combo and the combo power.
	 */
    public void BreakCombo()
    {
        // Only resets while a saving slot is open.
        if (_curFightSlot != _lastFightSlot)
        {
            _comboIncrement = 0;
            _comboPowerIncrement = 0;
        }
    }
    /**
	 * Save a combo.
	 * @param fightIndex The index of the fight in a round.
	 * @param subComboPlus Add one to the sub combo score.
	 */
    public void SaveCombo(int fightIndex, bool subComboPlus = false)
    {
        // Stores the current combo power and the current combo, plus one if subComboPlus is set,
        // for this slot, replacing earlier values. Nothing is stored outside an open saving slot.
        if (_curFightSlot != _lastFightSlot)
        {
            int subDetectionAdd = 0;
            if (subComboPlus)
            {
                subDetectionAdd += 1;
            }

            if (_comboSlotDictionary.ContainsKey(fightIndex) == false)
            {
                _comboSlotDictionary.Add(fightIndex, _comboPowerIncrement);
            }
            else
            {
                _comboSlotDictionary[fightIndex] = _comboPowerIncrement;
            }

            if (_subComboSlotDictionary.ContainsKey(fightIndex) == false)
            {
                _subComboSlotDictionary.Add(fightIndex, _comboIncrement + subDetectionAdd);
            }
            else
            {
                _subComboSlotDictionary[fightIndex] = _comboIncrement + subDetectionAdd;
            }

        }
    }
    /**
	 * Add damage points to a fight slot.
	 * @param hurtPoints The damage points.
	 * @param fightIndex The index of the fight in a round.
	 */
    public void AddHurtAt(int hurtPoints, int fightIndex)
    {
        // Not gated by the saving slot; a later call for the same slot replaces the earlier
        // damage.
        if (_hurtSlotDictionary.ContainsKey(fightIndex))
        {
            _hurtSlotDictionary[fightIndex] = hurtPoints;
        }
        else
        {
            _hurtSlotDictionary.Add(fightIndex, hurtPoints);
        }
    }
    /// <summary>
    /// Counts one slot off an active defense. A defense set to 1 survives one call and ends on the
    /// next, and each call with no defense active raises defenseEnded again.
    /// </summary>
    public void CheckDefenseEnded()
    {
        Debug.Log("Check defense player : " + _player.Player);
        if (_defenseSlotCount >= 0)
        {
            _defenseSlotCount -= 1;
            Debug.Log("Slot count defense : " + _defenseSlotCount);
        }
        if (_defenseSlotCount < 0)
        {
            _defenseSlotCount = -1;
            if (defenseEnded != null)
            {
                defenseEnded();
            }
        }
    }
    /// <summary>
    /// Stores the action in the given fighter's tracker, so it becomes that fighter's
    /// LastOpponentAction.
    /// </summary>
    public void SaveLastAction(Fighter oponentPlayer, SpiritAnimation.Actions spiritAction)
    {
        oponentPlayer.LifeFighter._lastOpponentAction = spiritAction;
    }
}
