using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PhasePre0Manager : MenuHolder
{
    public enum PhasePre0State
    {
        Initial,
        Arena,
        JinraisSelection,
        Friends,
        Training,
        StartGame,
        Ranking,
        BossEvent,
        None
    }

    enum Step
    {
        Enter,
        Update,
        Exit
    }

    [Space(10)]
    public SpiritBank spiritbank;
    public EquipmentRarityColors jinraiColors;

    public GameObject arena;
    PhasePre0SpiritSelection _arenaScript;
    public GameObject jinraiSelector;
    PhasePre0JinraisSelection _jinraiSelectorScript;
    public GameObject initial;
    public GameObject rank;
    public GameObject bossEvent;
    public Canvas mainCanvas;


    [System.NonSerialized]
    public int currentSpiritId = -1;

    [System.NonSerialized]
    public int currentSpiritUserId = -1;

    int _jinraiToFill = -1;
    UserNetwork _user;

    public Image blackscreen;
    public Button arenaBackButton;
    public Image currentSpiritSkin;
    public Text currentSpiritName;
    public Button manageSpiritButton;

    [Header("Jinrais")]
    public RectTransform emptyJinraiWarning;
    public RectTransform[] jinraisAnchors;

    public Button startButton;
    public Text startButtonText;
    PhasePre0State _currentState;


    public GameObject statsParent;

    public PolygonStat polygonStat;

    public bool isFromInvitation = false;
    public float timeOutBeforeP0 = 10f;
    public float timerBeforeP0 = 0f;
    bool _adViewed = false;
    public int hostID = -1;
    public int friendID = -1;

    public GameObject eventButton;

    public int eventId = -1;

    public static bool P4AskArena = false;

    public override void InitHolder(MenusNavigator navigator)
    {
        base.InitHolder(navigator);

        _instance = this;
    }

    public static void StartStaticGame()
    {
        if(_instance != null)
            _instance._dontUseEnergy = true;
    }
    #region StateMachine
    protected override void OnEnter()
    {
        RessourcesMgr.SelectResource(RessourcesDisplay.RessourceType.BattlePoint);
        if(ConnectionManager.instance != null)
        {
            ConnectionManager.CleanNetwork();
        }
        _currentState = PhasePre0State.None;
        ChangeState(PhasePre0State.Initial);
        ResetAsUsual();
        StartDisplay();
        if(_dontUseEnergy)
        {
            OnStartClick();
        }

        if(eventButton != null)
        {
            BossEvent evt = GameManager.instance.bossEvents.list.Find(be => be.isOpen);
            eventButton.SetActive(evt != null);
        }

    }

    protected override void OnUpdate()
    {
        if(isFromInvitation && timerBeforeP0 > 0f)
        {
            timerBeforeP0 -= Time.deltaTime;
            startButtonText.text = ""+Mathf.CeilToInt(timerBeforeP0);
            if(timerBeforeP0 <= 0f)
            {
                startButtonText.text = TranslationManager.GetTranslationStatic("Starting", "Arena");
                OnStartClick();
            }
        }
        UpdateStateMachine(_currentState, Step.Update);
    }

    protected override void OnExit()
    {
        Deinit();
    }
    #endregion

    void StartDisplay()
    {
        _user = GameManager.instance.playerProfil.user;
        jinraiSelector.SetActive(false);
        _jinraiSelectorScript = jinraiSelector.GetComponent<PhasePre0JinraisSelection>();
        statsParent.SetActive(false);
        arena.SetActive(false);
        _arenaScript = arena.GetComponent<PhasePre0SpiritSelection>();
        _arenaScript.user = _user;
        _arenaScript.CreateArenaScreen();

        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        //Open arena depending on the previous screen

        var menu = Navigator.GetPreviousStateHistoryIgnored();
        var sceneName = SceneLoader.GetPreviousSceneName();

        bool shouldOpenArena = menu == Menus.Tower;
        shouldOpenArena |= menu == Menus.Shop;
        shouldOpenArena |= P4AskArena;
        shouldOpenArena |= sceneName == "Loading";
        shouldOpenArena |= sceneName == "Phase0";


        if(shouldOpenArena)
        {
            OpenArena();
        }


    }

    void Deinit()
    {
        _jinraiSelectorScript.Deinit();
        _arenaScript.Deinit();
    }

    public static void OpenFromInvitation(int hostID, int friendID = -1)
    {
        if(_instance == null)
        {
            return;
        }
        _instance.isFromInvitation = true;
        _instance.manageSpiritButton.interactable = false;
        _instance.startButton.interactable = false;
        _instance.timerBeforeP0 = _instance.timeOutBeforeP0;
        _instance.hostID = hostID;
        _instance.friendID = friendID;
        _instance.OpenArena();
    }

    public static void OpenAsUsual()
    {
        if(_instance == null)
        {
            return;
        }
        _instance.isFromInvitation = false;
        _instance.manageSpiritButton.interactable = true;
        _instance.startButton.interactable = true;
        _instance.timerBeforeP0 = 0f;
        _instance.hostID = -1;
        _instance.friendID = -1;
        _instance.startButtonText.text = TranslationManager.GetTranslationStatic("Start", "Arena");
        _instance.OpenArena();
    }

    void ResetAsUsual()
    {
        _instance.isFromInvitation = false;
        _instance.manageSpiritButton.interactable = true;
        _instance.startButton.interactable = true;
        _instance.timerBeforeP0 = 0f;
        _instance.hostID = -1;
        _adViewed = false;
        _instance.startButtonText.text = TranslationManager.GetTranslationStatic("Start", "Arena");
    }
    public void OpenJinraisSelector(int slotToFill)
    {
        _jinraiToFill = slotToFill;
        ChangeState(PhasePre0State.JinraisSelection);
    }
    public void CloseJinraisSelector(bool ok)
    {
        if(!ok)
        {
            _jinraiSelectorScript.RestoreJinRai();
        }
        ChangeState(PhasePre0State.Arena);
    }

    public void OnManageClick()
    {
        Navigator.ChangeState(Menus.Tower, true);
    }

    public void BackToMainMenu()
    {
        if (hostID >= 0 && RestIO.instance != null)
        {
            if(friendID != -1)
            {
                RestIO.instance.hubClient.NotifyFriendDuelCanceled(friendID);
            }
        }
        
        Navigator.ChangeState(Menus.MainMenu, true);
    }

    public void OnHelpClick()
    {
        Debug.Log("Show Help To Do");
    }

    public void OpenArena()
    {
        eventId = -1;
        background.sprite = bgAreana;
        ChangeState(PhasePre0State.Arena);
    }

    public void OpenEvent()
    {
        bossEvent.SetActive(false);
        BossEvent currentEvent = GameManager.instance.bossEvents.list.Find(b => b.isOpen);
        if(currentEvent != null)
        {
            eventId = currentEvent.id;
        }
        ChangeState(PhasePre0State.Arena);
    }

    public void OpenFriendDuel()
    {
        background.sprite = bgAreana;
    }

    public void CloseArena()
    {
        ChangeState(PhasePre0State.Initial);
        CancelInvitation(false);
    }

    public void OpenRank()
    {
        ChangeState(PhasePre0State.Ranking);
    }

    public void OpenBossEvent()
    {
        background.sprite = bgBossEvent;
        ChangeState(PhasePre0State.BossEvent);
    }

    public void CloseRank()
    {
        ChangeState(PhasePre0State.Initial);
    }

    void OnAdViewed()
    {
        _adViewed = true;
        OnStartClick();
    }

    public void OnStartClick()
    {
        if(TutorialManager.IsPresent)
        {
            StartGame(true);
            return;
        }
        PopUpEnergy.OnEnergyRefill onEnergyIsRefilled = OnAdViewed;
            bool passEnergy;
        passEnergy = EnergyMgr.CheckMaxEnergy(true, onEnergyIsRefilled, hostID <= 0,  ClosePopupEnergyCallback);
        if(!_dontUseEnergy && passEnergy)
        {
            startButton.interactable = false;
            EnergyMgr.instance.SpendEnergy(1, StartGame);       
        }
        else if(_dontUseEnergy)
        {
            StartGame(true);
            _dontUseEnergy = false;
        }
    }
    private   int UserFilledJinrai()
    {
        int reValue = -1;
        //Setup what Jinri can be equip
        UserSpirit userSpirit = GameManager.instance.userSpirits.GetFromId(currentSpiritId);
        if (userSpirit == null)
        {
            return reValue;
        }
        JinRai[] jinrais = GameManager.instance.JinraisItems.list.FindAll(j => j.spiritId == userSpirit.spiritId || j.spiritId == -1).ToArray();
        bool JinraisIsDone = false;
        int jinraisCount = 0;
        if (jinrais != null && jinrais.Length > 0)
        {
            for(int jIndex = 0; jIndex < jinrais.Length; jIndex++ )
            {
                JinraisIsDone = GameManager.instance.JinraisCodex.list.Find(uj => uj.jinRaiId == jinrais[jIndex].id) != null;
                if(JinraisIsDone == true)
                {
                    jinraisCount++;
                }
            }
        }
        if (userSpirit != null && jinraisCount > 0)
        {
            int jinraiCOunt = 0;
            jinraiCOunt += (userSpirit.jinraiIdSlot1 > 0 ? 1 :0);
            jinraiCOunt += (userSpirit.jinraiIdSlot2 > 0 ? 1 :0);
            jinraiCOunt += (userSpirit.jinraiIdSlot3 > 0 ? 1 :0);
            if (_jinraiSelectorScript.jinraiLocker[0].IsLock == false && userSpirit.jinraiIdSlot1 <= 0 && jinraiCOunt < jinraisCount)
            {
                reValue = 1;
            }
            else if (_jinraiSelectorScript.jinraiLocker[1].IsLock == false && userSpirit.jinraiIdSlot2 <= 0 && jinraiCOunt < jinraisCount)
            {
                reValue = 2;
            }
            else if (_jinraiSelectorScript.jinraiLocker[2].IsLock == false && userSpirit.jinraiIdSlot3 <= 0 && jinraiCOunt < jinraisCount)
            {
                reValue = 3;
            }
        }
        return reValue;
    }
    void CheckFilledJinrai()
    {
        int emptyJinrai = UserFilledJinrai();
        if (emptyJinrai != -1)
        {
            if (emptyJinrai == 1)
            {
                emptyJinraiWarning.transform.SetParent(jinraisAnchors[0].transform);
            }
            if (emptyJinrai == 2)
            {
                emptyJinraiWarning.transform.SetParent(jinraisAnchors[1].transform);
            }
            if (emptyJinrai == 3)
            {
                emptyJinraiWarning.transform.SetParent(jinraisAnchors[2].transform);
            }
            emptyJinraiWarning.anchoredPosition3D = Vector3.zero;
            emptyJinraiWarning.transform.localRotation = Quaternion.Euler(Vector3.zero);
            emptyJinraiWarning.transform.localScale = Vector3.one;
            emptyJinraiWarning.gameObject.SetActive(true);
        }
        else
        {
            emptyJinraiWarning.gameObject.SetActive(false);
        }
    }
    void StartGame(bool success)
    {
        if(success)
        {
            ChangeState(PhasePre0State.StartGame);
        }
        else
        {
            startButton.interactable = true;
            Debug.LogError("Fail to spend energy after start game");
        }
    }

    public void ClosePopupEnergyCallback()
    {
        if (!_adViewed)
        {
            CancelInvitation(true);
        }
    }

    void CancelInvitation(bool changeScene)
    {
        if (hostID >= 0 && RestIO.instance != null)
        {
            if (friendID != -1)
            {
                RestIO.instance.hubClient.NotifyFriendDuelCanceled(friendID);
            }
            if (changeScene)
            {
                ConnectionManager.CancelInvitationProcedure();
            }
            else
            {
                ResetAsUsual();
            }
        }
    }

    public void CloseParchmentSelector()
    {
        ChangeState(PhasePre0State.Arena);
    }

    public void ChangeState(PhasePre0State _NewState)
    {
        UpdateStateMachine(_currentState, Step.Exit);              //on va clean l'etat actuel

        _currentState = _NewState;                             //on change d'etat

        UpdateStateMachine(_NewState, Step.Enter);                 //on lance le nouvel etat
    }

    void UpdateStateMachine(PhasePre0State _State, Step _Step)
    {
        switch (_State)
        {
            case PhasePre0State.Initial:
                if (_Step == Step.Update)
                {

                }
                else if (_Step == Step.Enter)
                {
                    initial.SetActive(true);
                    blackscreen.color = new Color(0, 0, 0, 0);
                }
                else if (_Step == Step.Exit)
                {
                    initial.SetActive(false);
                    blackscreen.color = new Color(0, 0, 0, 0.23f);
                }
                break;
            case PhasePre0State.Arena:
                if (_Step == Step.Update)
                {

                }
                else if (_Step == Step.Enter)
                {
                    _jinraiSelectorScript.CreateJinraisSelectionScreen(currentSpiritId);
                    statsParent.SetActive(true);
                    arena.SetActive(true);
                    rank.SetActive(false);
                    _arenaScript.UpdateJinraisButton(_jinraiSelectorScript);
                    CheckFilledJinrai();
                    P4AskArena = false;
                }
                else if (_Step == Step.Exit)
                {
                    statsParent.SetActive(false);
                    arena.SetActive(false);
                }
                break;
            case PhasePre0State.JinraisSelection:
                if (_Step == Step.Update)
                {

                }
                else if (_Step == Step.Enter)
                {
                    _jinraiSelectorScript.CreateJinraisSelectionScreen(currentSpiritId);
                    jinraiSelector.SetActive(true);
                    _jinraiSelectorScript.ResetLink();
                    if (_jinraiToFill >= 0)
                    {
                        _jinraiSelectorScript.LinkSymbol(_jinraiToFill);
                        _jinraiToFill = -1;
                    }
                }
                else if (_Step == Step.Exit)
                {
                    UpdateSpiritJinrais(false);
                    jinraiSelector.SetActive(false);
                    _jinraiSelectorScript.ResetLink();
                }
                break;
            case PhasePre0State.StartGame:
                if (_Step == Step.Update)                  //est appellé chaque frame
                {

                }
                else if (_Step == Step.Enter)
                {
                    UpdateSpiritJinrais(true);
                }
                else if (_Step == Step.Exit)
                {

                }
                break;
            case PhasePre0State.Friends:
                if (_Step == Step.Update)
                {

                }
                else if (_Step == Step.Enter)
                {

                }
                else if (_Step == Step.Exit)
                {

                }
                break;
            case PhasePre0State.Training:
                if (_Step == Step.Update)
                {

                }
                else if (_Step == Step.Enter)
                {

                }
                else if (_Step == Step.Exit)
                {

                }
                break;
            case PhasePre0State.Ranking:
                if (_Step == Step.Update)
                {

                }
                else if (_Step == Step.Enter)
                {
                    rank.SetActive(true);
                }
                else if (_Step == Step.Exit)
                {
                    rank.SetActive(false);
                }
                break;
            case PhasePre0State.BossEvent:
                if(_Step == Step.Update)
                {

                }
                else if(_Step == Step.Enter)
                {

                    bossEvent.SetActive(true);
                }
                else if(_Step == Step.Exit)
                {

                    bossEvent.SetActive(false);
                }
                break;
            default:
#if UNITY_EDITOR
                Debug.LogError(" PhasePre0State " + _State + " is not handled");
#endif
                break;
        }
    }

    void UpdateSpiritJinrais(bool callBack)
    {
        UserSpirit userSpirit = GameManager.instance.userSpirits.GetFromId(currentSpiritId);
       GameManager.instance.playerProfil.user.spiritId = currentSpiritId;

        if (_jinraiSelectorScript.jinRaiChosen[0].infos != null)
        {
            userSpirit.jinraiIdSlot1 = _jinraiSelectorScript.jinRaiChosen[0].infos.id;
        } 
        else 
        {
            userSpirit.jinraiIdSlot1 = -1;
        }
        if (_jinraiSelectorScript.jinRaiChosen[1].infos != null)
        {
            userSpirit.jinraiIdSlot2 = _jinraiSelectorScript.jinRaiChosen[1].infos.id;
        } 
        else 
        {
            userSpirit.jinraiIdSlot2 = -1;
        }
        if (_jinraiSelectorScript.jinRaiChosen[2].infos != null)
        {
            userSpirit.jinraiIdSlot3 = _jinraiSelectorScript.jinRaiChosen[2].infos.id;
        } 
        else 
        {
            userSpirit.jinraiIdSlot3 = -1;
        }
        if(callBack)
        {
            GameManager.instance.userSpirits.CommitOne(userSpirit, SaveCallBack, true); 
            GameManager.instance.playerProfil.Commit(null, null , null, true);
        }
        else
        {
            GameManager.instance.userSpirits.CommitOne(userSpirit, null, true);
            GameManager.instance.playerProfil.Commit(null, null , null, true);
        }
        CheckFilledJinrai();
    }
    public void UpdateJinraiButtons()
    {
        _jinraiSelectorScript.CreateJinraisSelectionScreen(currentSpiritId);
        _arenaScript.UpdateJinraisButton(_jinraiSelectorScript);
        CheckFilledJinrai();
    }

    public void UpdatePolygonStat(UserSpirit userSpirit)
    {
        SpiritStat spiritSelected = GameManager.instance.spiritStats.GetFromSpiritId(userSpirit.spiritId);
        UserEquipment weapon = GameManager.instance.userWeapons.list.Find(uW => uW.id == userSpirit.WeaponId);
        UserEquipment shield = GameManager.instance.userShields.list.Find(uS => uS.id == userSpirit.ShieldId);

        StatModifier weaponModifier = weapon != null ? weapon.statModifier : null;
        StatModifier shieldModifier = shield != null ? shield.statModifier : null;
        StatModifier equipment = weaponModifier + shieldModifier;
        if(equipment == null)
        {
            equipment = new StatModifier();
        }
        polygonStat.SetStat(
            new PolygonStatValue() { min = GameManager.instance.spiritStats.minAtk, max = GameManager.instance.spiritStats.maxAtk, value = GetFinalSpiritAttack(spiritSelected, equipment) },
            new PolygonStatValue() { min = GameManager.instance.spiritStats.minPv, max = GameManager.instance.spiritStats.maxPv, value = GetFinalSpiritHealth(spiritSelected, equipment) },
            new PolygonStatValue() { min = GameManager.instance.spiritStats.minMag, max = GameManager.instance.spiritStats.maxMag, value = GetFinalSpiritDokiLevel(spiritSelected, equipment) },
            new PolygonStatValue() { min = GameManager.instance.spiritStats.minDki, max = GameManager.instance.spiritStats.maxDki, value = GetFinalSpiritDokiGen(spiritSelected, equipment) },
            new PolygonStatValue() { min = GameManager.instance.spiritStats.minDef, max = GameManager.instance.spiritStats.maxDef, value = GetFinalSpiritDefense(spiritSelected, equipment)  }
        );
    }

    private float GetFinalSpiritAttack(SpiritStat stats, StatModifier equipment)
    {
        return (stats.GetAttack() + equipment.atkModifier) * ((equipment.percentAtkModifier + 100)/100f);
    }
    private float GetFinalSpiritHealth(SpiritStat stats, StatModifier equipment)
    {
        return stats.GetHealth() * (1f + (equipment.healthModifier/100f));
    }
    private float GetFinalSpiritDokiLevel(SpiritStat stats, StatModifier equipment)
    {
        return stats.GetDokiLevel() + equipment.dokiLvlModifier;
    }
    private float GetFinalSpiritDokiGen(SpiritStat stats, StatModifier equipment)
    {
        return stats.GetDokiGen() + (equipment.dokiGenModifier * ((equipment.percentDokiGenModifier + 100)/100f));
    }
    private float GetFinalSpiritDefense(SpiritStat stats, StatModifier equipment)
    {
        return (stats.GetDefense() + equipment.defModifier) * ((equipment.percentDefModifier + 100)/100f);
    }

    #region Callbacks
    public void SaveCallBack(object obj, Exception error, object userState)
    {
        //obj === commited object
        if(error != null)
        {
            Debug.Log("Phase pre 0 Manager error : " + error.Message);
        }
        if (!isFromInvitation && hostID >= 0)
        {
            hostID = -1;
        }

        SceneLoader.LoadSceneStatic("Phase0", delegate (object userStateCallback)
        {
            if (Phase0Manager.instance == null)
            {
                Debug.LogError("SmoothSceneLoader::LoadingAsynch : Callback -> Phase0Manager is null");
                return;
            }
            int[] userStates = (int[])userStateCallback;
            Phase0Manager.instance.StartSearchOpponent(userStates[0], userStates[1]);
        }, 0.1f,  new int[]{hostID, eventId});
    }

    #endregion

    public UnityEngine.UI.Button[] jinraiButtons = new UnityEngine.UI.Button[0];
    public static void SetInteractableJinraiButtons(bool interactable)
    {
        if(_instance == null)
        {
            return;
        }
        for(int i = 0; i < _instance.jinraiButtons.Length; i++)
        {
            if(_instance.jinraiButtons[i] != null)
                _instance.jinraiButtons[i].interactable = interactable;
        }
    }

    public static void SetInteractableBackButtons(bool interactable)
    {
        if(_instance == null)
        {
            return;
        }
        _instance.initialBackButton.interactable = interactable;
        _instance.arenaBackButton.interactable = interactable;
    }

    public static void SetInteractableManageButton(bool interactable)
    {
        if(_instance == null)
        {
            return;
        }
        _instance.manageSpiritButton.interactable = interactable;   
    }

    public static void SetInteractableStartButton(bool interactable)
    {
        if(_instance == null)
        {
            return;
        }
        _instance.startButton.interactable = interactable;
    }

    public static void SetInteractableInitialButtons(bool interactable)
    {
        if(_instance == null)
        {
            return;
        }
        _instance.rankButton.interactable = interactable;
        _instance.trainningButton.interactable = interactable;
    }

    [Header("Tutorial Purpose")]
    public Button initialBackButton;
    public Button rankButton;
    public Button trainningButton;
    #region Background sprite Manager
    public Image background;
    public Sprite bgBossEvent;
    public Sprite bgAreana;

    public void OnDestroy()
    {
        background.sprite = null;
        bgBossEvent = null;
        bgAreana = null;
    }
    #endregion
    #region Singleton
    private static PhasePre0Manager _instance;
    #endregion
    #region DontUseEnergy
    private bool _dontUseEnergy = false;


#endregion
}
