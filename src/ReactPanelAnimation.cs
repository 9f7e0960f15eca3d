/*
 * Runs the timed attack-or-defend reaction panel. Show or Displayed open it, and Update advances
 * an action time from 0 to 1 through a swappable timer handicap while draining the fill bars. The
 * first button press, or a timeout, locks the choice and raises ReactLocked with the bar's
 * category readings. panelCanvas.blocksRaycasts doubles as the lock: it turns true when input
 * opens and false on the first lock, so later presses and timeouts are ignored until input
 * reopens. Band limits and the fail factor come from the fight settings in Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ReactPanelAnimation : Handicapable
{
    //instance

    public static ReactPanelAnimation instance;

    //handicaps

    public IHandicap timerReact = null;

    //references

    [Serializable]
    public struct SymbolObjects
    {
        public Animator animator;
        public Image filling;
        public RectTransform holder;
    }
    public SymbolObjects attackObjects;
    public SymbolObjects defenseObjects;

    public CanvasGroup panelCanvas;
    public Animator reactPanelAnimator;

    public MultiFillingColorBar reactTimer;

    public float ReactTime
    {
        get { return _reactTime; }
    }
    private float _reactTime;//Animation timer

    //variables

    private float _reactFailFactor;

    public GameObject globalTimer;

    /// <summary>
    /// Read as the elapsed fraction of the react window: the bars show 1 minus it, and a value of 1
    /// or more times out. Within this class it is only reset to 0; the handicap call in Update
    /// receives this panel.
    /// </summary>
    internal float _currentActionTime;

    public float CurrentActionTime
    {
        get { return _currentActionTime; }
    }
    private bool _displayed;

    public EventSystem eventSystem;

    public event Action<SymbolFight.ActionType, MultiFillingColorBar.FillingValues> ReactLocked;

    /// <summary>
    /// Optional timeout handler. It replaces the default Inaction lock and is called once, then
    /// cleared.
    /// </summary>
    public Action onTimedOut;
    public Action onPanelShow;

    public void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
        _reactTime = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.actionTime.ToString());

        _displayed = false;
        _currentActionTime = 0;

        eventSystem = FindObjectOfType<EventSystem>();
        
        timerReact = new ReactTimerNormal();

        globalTimer.SetActive(false);
        _reactFailFactor = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.reactNokFactor.ToString());

        float Min = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.reactOkMinFactor.ToString());
        float Max = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.reactOkMaxFactor.ToString());
        // The range from min to max is cut into three equal bands. For example, Min 0.2 and Max
        // 0.8 give the category limits 0.2, 0.4, 0.6 and 0.8.
        float DivisionRange = (Max - Min) / 3.0f;

        float[] v = new float[] {Min, Min+DivisionRange, Max-DivisionRange, Max};
        reactTimer.categoryValues = v;

        
    }

    void Update()
    {
        // Time only runs while the panel is displayed and input is still open.
        if (!_displayed || !panelCanvas.blocksRaycasts)
            return;
        
        timerReact.Execute(new object[] { _reactTime }, this);

        reactTimer.FillAmount = 1 - _currentActionTime;
        attackObjects.filling.fillAmount = 1 - _currentActionTime;
        defenseObjects.filling.fillAmount = 1 - _currentActionTime;

        if (_currentActionTime >= 1)
        {
            // Cleared first so this timeout branch runs only once per opening.
            _displayed = false;

            _currentActionTime = 0;
            // Without a handler the choice locks as Inaction with no custom fill, so the drained
            // bar sets the category.
            if (onTimedOut == null)
                LockReact(SymbolFight.ActionType.Inaction, -1);
            else
            {
                onTimedOut();
                onTimedOut = null;
            }
        }

    }

	/// <summary>
	/// Entry point for UI buttons. The name must match a SymbolFight.ActionType member exactly, and
	/// it is parsed only while input is open.
	/// </summary>
	public void LockReact (string reactName)
	{
	    if (panelCanvas.blocksRaycasts)
	    {
	        var reaction = Enum.Parse(typeof (SymbolFight.ActionType), reactName);
	        if (reaction != null)
                LockReact((SymbolFight.ActionType)reaction);
	    }
    }

    public void LockReact(SymbolFight.ActionType reaction, float customReactTimer = -1)
    {

        if (panelCanvas.blocksRaycasts)
        {
            // Closing raycasts first makes this the only lock until EnableInteraction opens input
            // again.
            panelCanvas.blocksRaycasts = false;
            if (reaction == SymbolFight.ActionType.Attack)
            {
                // The chosen button moves to the end of its parent so it draws on top of the other
                // one, which plays Disabled.
                attackObjects.holder.SetAsLastSibling();
                attackObjects.animator.SetTrigger("Pressed");
            }
            else
            {
                attackObjects.animator.SetTrigger("Disabled");
            }

            if (reaction == SymbolFight.ActionType.Defend)
            {
                defenseObjects.holder.SetAsLastSibling();
                defenseObjects.animator.SetTrigger("Pressed");
            }
            else
            {
                defenseObjects.animator.SetTrigger("Disabled");
            }

            // -1 means keep the bar's current fill. Any other value is clamped, so 1.4 becomes 1.
            if (customReactTimer != -1)
            {
                customReactTimer = Mathf.Clamp01(customReactTimer);
                reactTimer.FillAmount = customReactTimer;
            }

            if(TutorialManager.TutorialQuestion("ClampReactTime"))
                reactTimer.FillAmount = Mathf.Clamp(reactTimer.FillAmount, 0f, 0.01f); //clamp reactTime to the nok zone => display -1

            SendInfoToTutorial(reaction, reactTimer.FillAmount);
                      
            if (ReactLocked != null)
            {
                // Category values are read after any custom or tutorial override of the fill, so
                // they match what the player sees. The minimum category value passed is the fail
                // factor from settings.
                ReactLocked(reaction, new MultiFillingColorBar.FillingValues { category = reactTimer.Category, categoryValue = reactTimer.CategoryValue, minCategoryValue = _reactFailFactor, maxCategoryValue = reactTimer.MaxCategoryValue, fillingValue = reactTimer.FillAmount });
            }

            _displayed = false;
        }
        return;
    }
    
    public void Unlock()
    {
        attackObjects.filling.fillAmount = 1;
        defenseObjects.filling.fillAmount = 1;
        attackObjects.animator.SetTrigger("Normal");
        defenseObjects.animator.SetTrigger("Normal");
        return;
    }

	public void Show()
	{
	    // Outside the tutorial, input opens at once. In the tutorial it stays blocked until
	    // Displayed runs.
	    if (!TutorialManager.IsPresent)
	        EnableInteraction();
	    else panelCanvas.blocksRaycasts = false;
        _displayed = false;
        Unlock();

        // When both players chose the same symbol, the show animation is skipped and Displayed
        // runs straight away.
        if (FightSystem.instance.LastChoosenSymbolP1 != FightSystem.instance.LastChoosenSymbolP2)
            reactPanelAnimator.SetTrigger("Show");
        else Displayed();
	}

	public void Displayed()
    {
        if (TutorialManager.IsPresent)
            EnableInteraction();

        EnableLocking();
    }

    void EnableInteraction()
    {
        reactTimer.FillAmount = 1f;
        _currentActionTime = 0;
        panelCanvas.blocksRaycasts = true;
    }

    public void EnableLocking()
    {
        // Cleared before onPanelShow, so a timeout handler set inside it survives. The global
        // timer appears only when no such handler was set.
        onTimedOut = null;
        if (onPanelShow != null) onPanelShow();

        _displayed = true;

        TutorialManager.TutorialNextStep("ReactAppear"); //removing bug text "...not presented"

        if (onTimedOut == null)
            globalTimer.SetActive(true);
    }

    public void Hide()
    {
        if (FightSystem.instance.LastChoosenSymbolP1 != FightSystem.instance.LastChoosenSymbolP2)
            reactPanelAnimator.SetTrigger("Hide");

        globalTimer.SetActive(false);
    }

    public void Hided()//AnimEvent
    {
        reactTimer.FillAmount = 1;
    }

    /// <summary>
    /// Sends tutorial steps based on the reaction and the remaining fill. For example, 0.7 with
    /// Attack gives HammerReact, 0.3 with Defend gives DefenseReact, and 0 with Attack gives
    /// AttackReact followed by TimeOut.
    /// </summary>
    void SendInfoToTutorial(SymbolFight.ActionType reaction, float customReactTimer)
    {
        
        if (customReactTimer >= 0.6f)
        {
            if (reaction == SymbolFight.ActionType.Attack)
            {
                TutorialManager.TutorialNextStep("HammerReact");
            }
            else if (reaction == SymbolFight.ActionType.Defend)
            {
                TutorialManager.TutorialNextStep("ShieldReact");
            }
        }
        else
        {
            if (reaction == SymbolFight.ActionType.Attack)
            {
                TutorialManager.TutorialNextStep("AttackReact");
            }
            else if (reaction == SymbolFight.ActionType.Defend)
            {
                TutorialManager.TutorialNextStep("DefenseReact");
            }
            if(customReactTimer<=0)
                TutorialManager.TutorialNextStep("TimeOut");
        }
    }
}
