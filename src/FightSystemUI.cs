/*
 * Drives the fight screen's intro, turn prompts, react feedback and boss-event continue offer.
 * Animator state events from IOEventBehaviour move the intro along: first the speed lines, then
 * SwitchIntroToFight, which shows the bars and starts FightSystem.DisplayFighterz. The same events
 * end each JanKenPon prompt by calling FightSystem.SendSymbol. Each new turn goes through
 * JankenPonAnimation, which starts on the round setter's roundEnded event and again from
 * FightSystem once both fight replays finish. FightSystem also calls DisplayReact for hit feedback
 * and TryContinue when a fighter dies in a boss event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FightSystemUI : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake so that FightSystem, whose Init subscribes to the panels here, can
    /// reach this object; OnDestroy clears it.
    /// </summary>
    public static FightSystemUI instance;

    public Animator introPerchemin;
    public Animator lifeBars;
    public Animator dokiBars;
    public Animator vortex;
    public Animator janKenPon;

    public SymbolPanelAnimation symbolPanelAnimation;
    public ReactPanelAnimation reactPanelAnimation;

    public GameObject introPercheminP1;
    public GameObject introPercheminP2;
    public GameObject allRoll;
    public GameObject speedLigneP1;
    public GameObject leftSpeedLine;
    public GameObject speedLigneP2;
    public GameObject rightSpeedLine;

    public GameObject reactPrefab;

    public Sprite badSprite;
    public Sprite okSprite;
    public Sprite greatSprite;
    public Sprite perfectSprite;
    public Sprite missSprite;

    public Transform displayReactHelper;

    /// <summary>
    /// Set by SwitchIntroToFight; WaitForPlayer polls it.
    /// </summary>
    bool introFinished;

    /// <summary>
    /// Raised by StartThunderAnim each time the symbol panel hides.
    /// </summary>
    public event System.Action OnResize;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Registers the textures of the five feedback sprites with TextureMemoryManager.
        TextureMemoryManager.AddTextureStatic(badSprite.texture);
        TextureMemoryManager.AddTextureStatic(okSprite.texture);
        TextureMemoryManager.AddTextureStatic(greatSprite.texture);
        TextureMemoryManager.AddTextureStatic(perfectSprite.texture);
        TextureMemoryManager.AddTextureStatic(missSprite.texture);

        IOEventBehaviour.OnIOEvent += new IOEventBehaviour.IOEventHandler(IOEventBehaviour_OnIOEvent);
        // Relies on FightSystem.instance having been set by FightSystem's Awake.
        FightSystem.instance.roundSetter.roundEnded += new System.Action(LaunchFight);

        StartCoroutine(TestPref());
    }

    /// <summary>
    /// Polls every 0.125 seconds and logs once reactPrefab has become null.
    /// </summary>
    IEnumerator TestPref()
    {
        while (reactPrefab != null)
            yield return new WaitForSeconds(0.125F);

        Debug.Log("******************************************** reactPrefab NULL ******************************************************");
    }

    /// <summary>
    /// Starts the intro by showing the first speed line and triggering the parchment animator.
    /// </summary>
    public void LaunchIntro()
    {
        speedLigneP1.SetActive(true);
        introPerchemin.SetTrigger("Start");
        TutorialManager.TutorialNextStep("FightSystemStartIntro");
    }

    public void SwitchIntroToFight()
    {
        // Removes the intro-only objects; the intro flag set below then releases WaitForPlayer.
        Destroy(introPercheminP1.gameObject);
        Destroy(introPercheminP2.gameObject);

        Destroy(speedLigneP1);
        Destroy(speedLigneP2);
        allRoll.SetActive(false);
        leftSpeedLine.SetActive(false);
        rightSpeedLine.SetActive(false);

        introFinished = true;
        StartCoroutine(InitFightSlot());
    }

    public IEnumerator InitFightSlot()
    {
        lifeBars.SetTrigger("Show");
        dokiBars.SetTrigger("Show");
        vortex.SetTrigger("Show");
        // The bars and vortex get 0.75 seconds to animate in before the fighters are displayed.
        yield return new WaitForSeconds(0.75f);
        StartCoroutine(FightSystem.instance.DisplayFighterz());
    }

    /// <summary>
    /// Entering Intro swaps the first speed line for the second, and leaving Intro swaps that one
    /// for the side lines.
    /// </summary>
    void IOEventBehaviour_OnIOEvent(StateBehaviour state, string actionName)
    {
        switch(state)
        {
            case StateBehaviour.Enter:
                if (actionName == "Intro")
                {
                    Destroy(speedLigneP1);
                    speedLigneP2.SetActive(true);
                }
                break;

            case StateBehaviour.Exit:

                if (actionName == "Intro")
                { 
                    Destroy(speedLigneP2);
                    leftSpeedLine.SetActive(true);
                    rightSpeedLine.SetActive(true);
                }

                if (actionName == "IntroToFight")
                    SwitchIntroToFight();

                if (actionName == "JanKenPon")
                {
                    // The end of the prompt animation is the deadline for choosing. SendSymbol
                    // closes the selection window and falls back to a default if nothing was
                    // locked.
                    StartCoroutine(StartThunderAnim());
                    FightSystem.instance.SendSymbol();
                }

                break;
        }
    }

    /// <summary>
    /// Waits in 0.125-second steps for the intro to finish, then shows the waiting message.
    /// </summary>
    public IEnumerator WaitForPlayer()
    {
        while (!introFinished)
        {
            yield return new WaitForSeconds(0.125F);
        }

        InfoText.instance.Show("Waiting for player !", true);
    }

    public void LaunchFight()
    {
        InfoText.instance.Show("Fight !");
        StartCoroutine(instance.JankenPonAnimation());
    }

    public IEnumerator JankenPonAnimation()
    {
        // Waits one second, then keeps waiting in 0.2-second steps while a passive bonus or a
        // handicap is still playing.
        yield return new WaitForSeconds(1F);

        while (FightPassiveBonusManager.LaunchingBonus || HandicapMgr.LaunchingHandicap)
        {
            yield return new WaitForSeconds(0.2F);
        }

        if (!FightSystem.instance.IsFightEnded)
        {
            // Each prompt advances the round setter's slot. The prompt appears only while
            // CurrentSlot stays below SlotRoundsNumber, and the JanKenPon trigger fires two
            // seconds after the symbol panel appears.
            FightSystem.instance.roundSetter.SlotEnded();

            if (FightSystem.instance.roundSetter.CurrentSlot < RoundSetter.SlotRoundsNumber)
            {
                symbolPanelAnimation.Show();
                yield return new WaitForSeconds(2);

                janKenPon.SetTrigger("Start");
            }
        }
    }

    /// <summary>
    /// Continuing costs 2 energy, or the gem equivalent when energy is short. The popup is shown
    /// either way, and without enough of either currency OnContinue(false) runs at once.
    /// </summary>
    public void TryContinue()
    {
        if (GameMode.FightMode == GameMode.Mode.BossEvent)
        {
            bool enouphMoney = true;
        
            PopUpContinue pop = PopUpManager.Instance.Show(PopUpManager.PopUpType.UseRessources, "You died =O\nContinue ?", "Continue ?") as PopUpContinue;
            if(GameManager.instance.playerProfil.user.energy >= 2)
            {
                pop.SetMissingRessources(2, Currencies.Currency.Energy);
            }
            else
            {
                int gemsValue = GameManager.instance.currencies.Convert(2, Currencies.Currency.Energy, Currencies.Currency.Gems);
                if(GameManager.instance.playerProfil.user.gems >= gemsValue)
                {
                    pop.SetMissingRessources(gemsValue, Currencies.Currency.Gems);
                }
                else
                {
                    enouphMoney = false;
                }
            }

            if(enouphMoney)
                pop.OnExchange += new PopUpUseRessources.ExchangeHandler(OnContinue);
            else
                OnContinue(false, -1, Currencies.Currency.Gems);
		}
    }

    /// <summary>
    /// On success, the fighter at index 0 gains 100 life and is revived. Otherwise the boss's lost
    /// life is committed as the score, so LifeMax 1000 with 350.4 left gives 650, and the fight
    /// ends at once.
    /// </summary>
    void OnContinue(bool success, int ressourceCount, Currencies.Currency currencyType)
    {
        if (success)
        {
            FighterManager.instance.Fighters[0].LifeFighter.AddCurrentLife(100);
            FighterManager.instance.Fighters[0].fighterGo.Revive();
        }
        else
        {
            LifeFighter boss = FighterManager.instance.Fighters[1].LifeFighter;
            GameManager.instance.bossEvents.ComitScore(Mathf.RoundToInt(boss.LifeMax - boss.pCurrentLifePoints), null, null);
            StartCoroutine(FightSystem.instance.EndFightInstant());
        }
    }

    /// <summary>
    /// Hides the symbol panel and notifies resize listeners.
    /// </summary>
    public IEnumerator StartThunderAnim()
    {
        symbolPanelAnimation.Hide();

        if (OnResize != null)
        {
            OnResize();
        }

        yield return null;
    }

    /// <summary>
    /// One second later, hides the react panel and both parchments.
    /// </summary>
    public IEnumerator StopThunderAnim()
    {
        yield return new WaitForSeconds(1);
        reactPanelAnimation.Hide();
        FightSystem.instance.percheminJ1.Hide();
        FightSystem.instance.percheminJ2.Hide();
    }

    /// <summary>
    /// Does nothing while the tutorial answers ForceOk. A failed react shows missSprite. On
    /// success, category 0 shows bad (or perfect for an Inaction), 1 shows ok, 2 great and 3
    /// perfect, while any other category keeps the prefab's own sprite.
    /// </summary>
    public void DisplayReact(bool success, int category, bool inaction = false)
    {
        if(!TutorialManager.TutorialQuestion("ForceOk"))
        {
            GameObject go = Instantiate(reactPrefab);
            // After parenting, the prefab's own scale is restored and the instance is centred on
            // displayReactHelper.
            Vector3 initialScale = go.transform.localScale;
            go.transform.SetParent(displayReactHelper, false);
            go.transform.localScale = initialScale;

            RectTransform rectObj = go.GetComponent<RectTransform>();
            rectObj.anchoredPosition3D = Vector3.zero;

            Image reactType = go.GetComponentInChildren<Image>();

            if (reactType != null)
            {
                if (!success)
                {
                    reactType.sprite = missSprite;
                }
                else
                {
                    switch (category)
                    {
                        case 0 :
                            if (inaction)
                            {
                                reactType.sprite = perfectSprite;
                            }
                            else
                            {
                                reactType.sprite = badSprite;
                            }
                            break;

                        case 1:
                            reactType.sprite = okSprite;
                            break;

                        case 2 :
                            reactType.sprite = greatSprite;
                            break;

                        case 3 :
                            reactType.sprite = perfectSprite;
                            break;
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
		reactPrefab = null;
		badSprite = null;
		okSprite = null;
		greatSprite = null;
		perfectSprite = null;
		missSprite = null;

		introPerchemin = null;
		lifeBars = null;
		dokiBars = null;
		vortex = null;
		janKenPon   = null;

		symbolPanelAnimation = null;
		reactPanelAnimation = null;

		introPercheminP1 = null;
		introPercheminP2 = null;
		allRoll = null;
		speedLigneP1 = null;
		leftSpeedLine = null;
		speedLigneP2 = null;
		rightSpeedLine = null;
		displayReactHelper = null;

        OnResize = null;

        // Removing a new delegate for the same instance method detaches the one added in Start.
        IOEventBehaviour.OnIOEvent -= new IOEventBehaviour.IOEventHandler(IOEventBehaviour_OnIOEvent);

        instance = null;
    }
}
