/*
 * Scene controller for the main menu. It is exposed through a static instance so other code can
 * enable or disable its buttons by name or all together. On Start it shows or hides the designer
 * and store buttons according to the creator flag, and it may open the daily reward panel. Each
 * frame, Escape opens a yes/no exit popup, unless a popup is already showing or one of the listed
 * blocking objects is active; a Yes answer quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static setters do nothing while it is null.
    /// </summary>
    public static MainMenuMgr instance;

    public Animator     howToPlayAnimator;
    public Button[]     buttons;
    public GameObject   designerBtn;
    public GameObject   storeButton;
    public PlayerInfoBarMgr   playerInfo;
    public GameObject   roomNotif;
    public GameObject   messageNotif;
    public GameObject   mailbox;
    public Button       dropDownButton;
    public GameObject   fingerGestures;
    public GameObject   dailyRewards;

    [Header("Not quit when active")]
    public GameObject[] _notQuitActiveObjects;

    void    Awake()
    {
        instance = this;
    }

    void    Start()
    {
        // Check if the player is a designer to unabled designer button or not
        if (playerInfo.playerProfil.user.creator == true)
        {
            designerBtn.SetActive(true);
            storeButton.SetActive(true);
        }
        else
        {
            designerBtn.SetActive(false);
            storeButton.SetActive(false);
        }

        bool tutorialFinished = TutorialAsker.IsLastTutorialFinish();

        // The daily rewards panel opens only when today's reward is not taken, this is not the
        // first connection, and the last tutorial is finished; the finger gestures object is
        // turned off while the panel is up.
        if (GameManager.instance.dailyRewards.Taken == false && GameManager.instance.dailyRewards.firstConnection == false && tutorialFinished == true)
        {
            dailyRewards.SetActive(true);
            fingerGestures.SetActive(false);
        }
    }

    private void    CheckDailyGift()
    {
    }

    public void    OpenAchievement()
    {
        GoogleAchievements.ShowAchievements();
    }

    void    TryShowHowToPlay()
    {
        // The FirstConnection key is deleted after the first showing, so the panel plays at most
        // once per stored key; finger gestures are turned back on in every case.
        if (PlayerPrefs.HasKey("FirstConnection") == true)
        {
            howToPlayAnimator.SetTrigger("Show");
            PlayerPrefs.DeleteKey("FirstConnection");
        }
        fingerGestures.SetActive(true);
    }

    /// Shows the how to play panel.
    public void ShowHowToPlay()
    {
        howToPlayAnimator.SetTrigger("Show");
    }

	// Update is called once per frame
	void Update ()
    {
        // CanExitGame requires that no popup is current, so pressing Escape again while the exit
        // popup is open does not open a second one.
        if (CanExitGame() == true && Input.GetKeyDown(KeyCode.Escape))
        {
            PopUpYesNo current_popup = PopUpManager.Instance.Show(PopUpManager.PopUpType.YesNo,
                                                                TranslationManager.GetTranslationStatic("ExitMessage", "PopUpExit"),
                                                                TranslationManager.GetTranslationStatic("ExitTitle", "PopUpExit")) as PopUpYesNo;
            current_popup.OnClickedHandler += OnPopupExitClicked;
        }
	}

    private bool    CanExitGame()
    {
        bool    result = false;
   
        if (PopUpManager.Instance.currentPopUp == null)
        {
            // A null or empty list of blocking objects never prevents exiting; otherwise a single
            // object active in the hierarchy is enough to block it.
            if (_notQuitActiveObjects == null || _notQuitActiveObjects.Length == 0)
            {
                result = true;
            }
            else
            {
                bool allNotActive = true;

                for (int it = 0; it < _notQuitActiveObjects.Length; it++)
                {
                    if (_notQuitActiveObjects[it].activeInHierarchy == true)
                    {
                        allNotActive = false;
                        break;
                    }
                }
                result = allNotActive;
            }
        }
        return (result);
    }

    /// Raises the popup exit clicked event.
    /// <param name="isYes">If set to <c>true</c> is yes.</param>
    /// <param name="userState">User state.</param>
    void    OnPopupExitClicked(bool isYes, object userState)
    {
        if (isYes)
            Application.Quit();
    }

    void    OnDestroy()
    {
        instance = null;
    }

    public static void SetInteractableAllButtons(bool interactable)
    {
        if (instance == null)
            return;
        foreach (Button currentButton in instance.buttons)
        {
            if (currentButton != null)
                currentButton.interactable = interactable;
        }
        // The drop-down button is switched along with the button array, but it is held outside
        // that array.
        instance.dropDownButton.interactable = interactable;
    }

    public static void SetInteractableButton(string buttonName, bool interactable)
    {
        if (instance == null)
            return;

        foreach (Button currentButton in instance.buttons)
        {
            // Buttons are matched by GameObject name; every button with that name is changed, and
            // none are changed when nothing matches.
            if (currentButton != null && currentButton.gameObject.name == buttonName)
                currentButton.interactable = interactable;
        }
    }

    public    void  OpenStorePage()
    {
        Extension.OpenAppStorePage(null);
    }
}
