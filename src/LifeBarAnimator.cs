/*
 * Animates one player's life and doki bars and the status icons beside them. Damage drops
 * lifeBarImage at once and, after a delay, drains damageBarImage toward it. Healing fills
 * damageBarImage at once and, after the same kind of delay, raises lifeBarImage. Doki changes set
 * flags that Update processes each frame through ChangeBarValueNegative and
 * ChangeBarValuePositive, which clear their flag once the bar reaches its target. Status icons use
 * a fixed array of PlayerStateInfo slots, filled by HandicapMgr events and by SetState, which
 * counts stacks per modifier type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LifeBarAnimator : MonoBehaviour 
{
	public static LifeBarAnimator Instance;

    public Sprite avatarImage;

    public HandicapSkins handicapSkins;
    public PlayerStateSkins stateSkins;
    public PlayerStateInfo[] states;
    /// <summary>
    /// Stack count per active modifier type; an icon is disabled only when its count drops to 0.
    /// </summary>
    private Dictionary<StatModifier.ModifierType, int> statesCount;

    public DynamicHorizontalDokiBar dokiBar;
    public Image lifeBarImage;
    public Image damageBarImage;
    public Image avatarImageComponent;
    public Text playerNameText; 
    public Text spiritNameText;
    public Text lifePointsText;
    public float barAnimationSpeed;
    public float timeToStartBar;
    public Sprite damageImage;
    public Sprite healImage;

    private float _maxDoki;
    private float _doki;
    /// <summary>
    /// Current life, shown as the numerator of the life text and used as the target of both life
    /// bars.
    /// </summary>
    private float _lifeDamage;
    private float _maxLife;
    private bool _changeDokiNegative;
    private bool _changeDokiPositive;
    private bool _changeLifePositive;
    private bool _changeLifeNegative;
    /// <summary>
    /// The busy flags mark the waiting phase before a bar starts moving; both waits share
    /// _timeBetweenFrame.
    /// </summary>
    private bool _isDamageBarBusy;
    private bool _ishealBarBusy;
    private float _timeBetweenFrame;
    private bool _animAlertDokiBar;
    private Animator anim;

    public bool AnimAlertDokiBar
    {
        get { return _animAlertDokiBar; }
        set { _animAlertDokiBar = value; }
    }


    void Awake()
    {
        Instance = this;
		anim = GetComponent<Animator>();
    }

	void Start () 
	{
        // The handler is subscribed here and unsubscribed in OnDestroy. statesCount is also
        // created here, so SetState needs Start to have run.
        HandicapMgr.Instance.OnHandicap += OnHandicap;
        
        InitStates();
        statesCount = new Dictionary<StatModifier.ModifierType, int>();
    }

	void Update () 
	{ 
        if(_changeDokiNegative == true)
        {
            float tempValue = dokiBar.fillAmount;
            // fillAmount is a property, so it is copied to a local, changed by ref and written
            // back.
            ChangeBarValueNegative(_maxDoki, _doki, ref tempValue, true);
            dokiBar.fillAmount = tempValue;
        }

        if( _changeDokiPositive == true)
        {
            float tempValue = dokiBar.fillAmount;
            ChangeBarValuePositive(_maxDoki, _doki, ref tempValue, true);
            dokiBar.fillAmount = tempValue;
        }

        // While the damage bar is busy, time accumulates until it reaches timeToStartBar; then the
        // drain starts and the delay resets to 0.5 s.
        if( _changeLifeNegative && _isDamageBarBusy == false )
        {
            float tempValue = damageBarImage.fillAmount;
            ChangeBarValueNegative(_maxLife, _lifeDamage, ref tempValue, false);
            damageBarImage.fillAmount = tempValue;
        }
        else if(_isDamageBarBusy == true)
        {
            // Example: after one hit, timeToStartBar is 0.75, so the drain begins after 0.75 s.
            // The next hit then raises the delay from 0.5 to 0.75 again.
            if(_timeBetweenFrame >= timeToStartBar)
            {
                _isDamageBarBusy = false;
                _timeBetweenFrame = 0f;
                _changeLifeNegative = true;
                timeToStartBar = .5f;
            }
            else
            {
                _timeBetweenFrame += Time.deltaTime;
            }
 
        }

        if (_changeLifePositive && _ishealBarBusy == false)
        {
            float tempValue = lifeBarImage.fillAmount;
            ChangeBarValuePositive(_maxLife, _lifeDamage, ref tempValue, false);
            lifeBarImage.fillAmount = tempValue;
            
        }
        else if (_ishealBarBusy == true)
        {
            
            if(_timeBetweenFrame >= timeToStartBar)
            {
                _ishealBarBusy = false;
                _timeBetweenFrame = 0f;
                _changeLifePositive = true;
                timeToStartBar = .5f;
            }
            else
            {
                _timeBetweenFrame += Time.deltaTime;
            }
           
        }

	}

    void InitStates()
    {
        // Every slot starts free, named "None" and inactive; GetAvailableState recognizes a free
        // slot by its inactive object.
        for (int i = 0; i < states.Length; ++i)
        {
            states[i].name = "None";
            states[i].gameObject.SetActive(false);
        }
    }

    PlayerStateInfo GetAvailableState()
    {
        for (int i = 0; i < states.Length; ++i)
        {
            // Returns the first inactive slot, or null when every slot is in use.
            if (!states[i].gameObject.activeInHierarchy)
            {
                return states[i];
            }
        }
        return null;
    }

    public bool IsPlayerStateActive(string stateType)
    {
        return GetActiveState(stateType) != null;
    }

    PlayerStateInfo GetActiveState(string stateType)
    {
        for (int i = 0; i < states.Length; ++i)
        {
            // Slots are matched by their stored name, which is either a handicap type name or a
            // modifier type's string.
            if (states[i].gameObject.activeInHierarchy && states[i].name == stateType)
            {
                return states[i];
            }
        }
        return null;
    }

    void OnHandicap(List<IHandicap> handicaps, bool active, Player launchedPlayer, int duration)
    {
        if (!active)
        {

			// Only deactivation events are handled. The icon is found by the type name of the
			// element GetLast returns, and the list needs at least two entries because index 1
			// supplies the tooltip.
			string lastHandicap = handicaps.GetLast().GetType().ToString();

            // GetAdversary of the launching player selects the bar: the object tagged LeftLB
            // reacts for Player1, and RightLB reacts for any other player.
            if (launchedPlayer.GetAdversary() == Player.Player1 && tag == "LeftLB")
            {
                HandicapRaises(lastHandicap, active, handicaps[1].GetDescription(), duration);
            }
            else if (launchedPlayer.GetAdversary() != Player.Player1 && tag == "RightLB")
            {
                HandicapRaises(lastHandicap, active, handicaps[1].GetDescription(), duration);
            }
        }
    }
    
    public void HandicapRaises(string handicapType, bool active, string handicapTooltip, int duration)
    {
        if (active)
        {
            PlayerStateInfo state = GetAvailableState();
            if (state != null)
            {
                state.name = handicapType;
                state.TooltipStringValue = handicapTooltip;
                state.Duration(duration, true);
                // The icon comes from the first skin whose handicapType occurs inside the given
                // type name.
                state.image.sprite = handicapSkins.list.Find(h => handicapType.Contains(h.handicapType)).icon;
                state.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError("LifeBarAnimator:HandicapRaises: ArgumentOutOfRangeException, no more image state available.");
            }
        }
        else
        {
            PlayerStateInfo state = GetActiveState(handicapType);
            if (state != null)
            {
                state.name = "None";
                state.TooltipStringValue = string.Empty;
                state.gameObject.SetActive(false);
            }
        }
    }

    public void SetState(StatModifier.ModifierType stateType, bool active, bool buff, string description, int duration)
    {
        // Health modifiers get no icon.
        if (stateType == StatModifier.ModifierType.PercentCurHealth || stateType == StatModifier.ModifierType.CurHealth)
            return;

        if (active)
        {
            // The first activation of a type takes a free slot with a count of 1. Later
            // activations refresh the tooltip and duration on the existing slot and increment the
            // count. Example: two activations followed by one deactivation leave a count of 1, and
            // the icon stays shown.
            if(!statesCount.ContainsKey(stateType))
            {
                PlayerStateInfo state = GetAvailableState();
                if (state != null)
                {
                    statesCount.Add(stateType, 1);
                    state.name = stateType.ToString();
                    state.TooltipStringValue = description;
                    state.Duration(duration, true);
                    if (buff)
                    {
                        state.image.sprite = stateSkins.GetFromState(stateType).Buff;
                    }
                    else
                    {
                        state.image.sprite = stateSkins.GetFromState(stateType).Debuff;
                    }

                    state.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("LifeBarAnimator:SetState: ArgumentOutOfRangeException, no more image state available.");
                }
            }
            else
            {
             
                PlayerStateInfo state = GetActiveState(stateType.ToString());
                if (state != null)
                {
                    state.name = stateType.ToString();
                    state.TooltipStringValue = description;
                    state.Duration(duration, true);
                    statesCount[stateType] += 1;
                }
                else
                {
                    Debug.LogError("LifeBarAnimator:SetState: ArgumentOutOfRangeException, no more image state available.");
                }
            }
        
        }

        else
        {
            PlayerStateInfo state = GetActiveState(stateType.ToString());
            if (state != null)
            {
                if(statesCount.ContainsKey(stateType))
                {
                    statesCount[stateType] -= 1;

                    // At zero the slot is disabled through Disable and the type is removed from
                    // statesCount, so the next activation takes a fresh slot.
                    if (statesCount[stateType] <= 0)
                    {
                        state.Disable();
                        statesCount.Remove(stateType);
                    }
                }

               
            }
            else
            {
                Debug.LogError("LifeBarAnimator:HandicapRaises: State image not found (" + stateType + ").");
            }
        } 
    }

	public IEnumerator SetPlusDoki (float dokiAdd, bool animated = true)
	{	
        _animAlertDokiBar = false;
		// Clamped to _maxDoki: with a maximum of 300, doki 250 plus 80 becomes 300.
		if(dokiAdd + _doki >= _maxDoki)
		{
			_doki = _maxDoki;
		}
		else
		{
			_doki += dokiAdd;
		}

        float waiting;


        if (animated == false)
        {
            waiting = 0f;
            dokiBar.fillAmount = _doki / _maxDoki;
        }
        else
        {
            waiting = 0f;
        }
			
		
		// waiting is 0 in both branches, so this yield only postpones setting the flag until the
		// coroutine resumes.
		yield return new WaitForSeconds(waiting);

        if (animated == true)
            _changeDokiPositive = true;
	}

	public IEnumerator SetLessDoki (float doki, bool animated = true)
	{
        if(doki > 0f)
        {
            _animAlertDokiBar = false;

            _changeDokiNegative = true;

            float waiting;

            // Clamped at 0: doki 50 minus 80 gives 0.
            if (_doki - doki < 0f)
            {
                _doki = 0f;
            }
            else
            {
                _doki -= doki;
            }

            if (animated == false)
            {
                waiting = 0f;
                dokiBar.fillAmount = _doki / _maxDoki;
            }
            else
            {
                waiting = 0f;
            }
            

            yield return new WaitForSeconds(waiting);

            if (animated == true)
                _changeDokiNegative = true;
        }
		
	}

	public void SetHealPoint (float life)
	{
        // Clamped at _maxLife; otherwise the absolute value is added, so a heal of 20 at 70/100
        // gives 90.
        if (life + _lifeDamage > _maxLife)
        {
            _lifeDamage = _maxLife;
        }
        else
        {
            _lifeDamage += Mathf.Abs(life);
        }

        // The damage bar doubles as the heal preview: it jumps to the new fraction while Update
        // brings lifeBarImage up to it.
        damageBarImage.sprite = healImage;
        
        lifePointsText.text = LifeConverter(_lifeDamage) + " / " + LifeConverter(_maxLife);
		damageBarImage.fillAmount = _lifeDamage / _maxLife;

        // Each heal or animated hit lengthens the wait by 0.25 s until it reaches at least 1.5 s,
        // so rapid hits delay the bar longer.
        if (timeToStartBar < 1.50f)
            timeToStartBar += 0.25f;
        
        _ishealBarBusy = true;

	}

	public void SetDamagePoint (float life, bool animated = true)
	{
		if (_lifeDamage - life < 0f)
		{
			_lifeDamage = 0f;
		}
		else
		{
			// The absolute value is subtracted: a hit of 30 at 100/100 gives 70 and a lifeBarImage
			// fill of 0.7.
			_lifeDamage -= Mathf.Abs(life);
        }

        damageBarImage.sprite = damageImage;

        lifePointsText.text = LifeConverter(_lifeDamage) + " / "  + LifeConverter(_maxLife);
		lifeBarImage.fillAmount = _lifeDamage / _maxLife;

        if(animated == true)
        {
            if (timeToStartBar < 1.50f)
                timeToStartBar += 0.25f;
            _isDamageBarBusy = true;
        }
        else
        {
            // Without animation, the damage bar is placed just under the life bar instead of
            // draining.
            damageBarImage.fillAmount = lifeBarImage.fillAmount - 0.01f;
        }
           

	}

	public void SetPlayerName(string playerName)
	{
		playerNameText.text = playerName;
	}

    public void SetSpiritName(string spiritName)
    {
        spiritNameText.text = spiritName;
    }

    public void SetAvatarImage(Sprite avatarImage)
    {
        this.avatarImage = avatarImage;
        avatarImageComponent.sprite = avatarImage;
    }

	/// <summary>
	/// With init false only the maximum changes; the current life keeps its value, so the fill
	/// fraction can change.
	/// </summary>
	public void InitMaxLife (int maxLife, bool init = true)
	{
		_maxLife = maxLife;
        if (init)
        {
            _lifeDamage = _maxLife;
        }
        lifePointsText.text = LifeConverter(_lifeDamage) + " / " + LifeConverter(_maxLife);
        lifeBarImage.fillAmount = _lifeDamage / _maxLife;
    }

	public void InitMaxDoki (int dokimax, bool init = true)
	{
		_maxDoki = dokimax;
        if (init)
        {
            _doki = dokimax;
        }

	    // One slot per started 100 doki, so a maximum of 250 gives 3 slots.
	    dokiBar.SetNbSlot(Mathf.CeilToInt(_maxDoki / 100f));

        lifeBarImage.fillAmount = _lifeDamage / _maxLife;
	}

    void ChangeBarValueNegative (float maxValue , float value, ref float valueTochange, bool isDoki)
	{
		// Each frame the fill drops by deltaTime times barAnimationSpeed until it is at or below
		// the target, then snaps to the target and clears the doki or life flag. For example,
		// speed 0.5 with 0.02 s frames moves the fill by 0.01 per frame. While the fill is exactly
		// 1, the snap branch does not run and the flag stays set.
		if(valueTochange > value / maxValue)
		{
			valueTochange -= Time.deltaTime * barAnimationSpeed;
		}
		else if(valueTochange != 1f)
		{
			valueTochange = value / maxValue;
            if(isDoki == true)
            {
                _changeDokiNegative = false;
            }
            else
            {
                _changeLifeNegative = false;
            }
		}
    }
    
	/// <summary>
	/// Mirrors ChangeBarValueNegative: the fill rises until it reaches subtractValue / maxValue,
	/// then snaps to it and clears its flag.
	/// </summary>
	void ChangeBarValuePositive (float maxValue, float subtractValue, ref float valueTochange, bool isDoki)
	{
		if(valueTochange < subtractValue / maxValue)
		{
			valueTochange += Time.deltaTime * barAnimationSpeed;
		}
		else if(valueTochange != 1f)
		{
			valueTochange = subtractValue / maxValue;
            if (isDoki == true)
            {
                _changeDokiPositive = false;
            }
            else
            {
                _changeLifePositive = false;
            }
		}
	}

    public void Blink()
    {
        anim.SetTrigger("Blink");
    }

    public void StopBlink()
    {
        anim.SetTrigger("StopBlink");
    }

    void OnDestroy()
    {
        if(HandicapMgr.Instance != null)
        {
            HandicapMgr.Instance.OnHandicap -= OnHandicap;
        }
    }

    /// <summary>
    /// Values of one million and above are shown in whole thousands, so 1,234,567 becomes "1234K";
    /// smaller values are rounded to no decimals.
    /// </summary>
    private string LifeConverter(float amount)
    {
        if (amount >= 1000000)
        {
            float convert = amount / 1000;
            return (int)convert + "K";
        }
        else
        {
            return amount.ToString("0");
        }
    }
}
