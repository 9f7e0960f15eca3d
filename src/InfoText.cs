/*
 * Shows the round announcement banners and handles the online waiting timeout. Show and ShowLate
 * start a coroutine that, after an optional delay, turns on only the element matching the given
 * text and triggers its animation. While the waiting label is visible, Update counts down the
 * timeout read from the fight settings in Start. At zero it tears down the network connection and
 * loads the Phase0 scene to search for a new opponent. Init hides every element and raises
 * OnInfoDisplayed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InfoText : MonoBehaviour 
{
    public static InfoText instance;
    public Animator _anim;
    public Animator hiding;
	public Text label;
	public Image fightImage;
    public Image perfectKO;
    public Image timeOutKO;
    public Animator simpleKO;

    private float _timeOut;
    /// <summary>
    /// Remaining seconds of the waiting timeout, refilled by Show for every banner that is not a
    /// K.O.
    /// </summary>
    private float _curTimeout;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Reads the setting through GameManager.instance, so GameManager must already exist when
        // this Start runs.
        _timeOut = (float)GameManager.instance.gameSettings.GetSettingFromType("FightSystemGameSetting").GetSettingValue(FightSystemGameSetting.SettingsRef.timeoutOnlinePlayer.ToString());
    }

    void Update()
    {
        if(label.enabled)
        {
            _curTimeout -= Time.deltaTime;

            if(_curTimeout <= 0f)
            {
                // Connection cleanup runs only when a ConnectionManager instance exists; the scene
                // load happens either way.
                if(ConnectionManager.instance != null)
                {
                    ConnectionManager.instance.RageQuitCleanUp();
                    ConnectionManager.CleanNetwork();
                    ConnectionManager.Destroy();
                }

                SceneLoader.LoadSceneStatic("Phase0", (userStateCallback) =>
                {
                    if (Phase0Manager.instance == null)
                    {
                        Debug.LogError("SmoothSceneLoader::LoadingAsynch : Callback -> Phase0Manager is null");
                        return;
                    }
                    // The loader's callback value is cast to int and passed as the first argument.
                    Phase0Manager.instance.StartSearchOpponent((int)userStateCallback, -1);
                }, 0.1f, -1);
            }
        }
    }


    public event InfoDisplayedHandler OnInfoDisplayed;
    public delegate void InfoDisplayedHandler();

    public void ShowLate (string text, float time, bool stay = false) 
	{
		StartCoroutine(Show(text, time, stay));
	}

	public void Show (string text, bool stay = false) 
	{
		StartCoroutine(Show(text, 0f, stay));
	}

	public void Hide()
	{
        _anim.SetTrigger("Hide");
    }

	IEnumerator Show (string text, float time, bool stay)
	{
		yield return new WaitForSeconds(time);
		// Texts are matched exactly, so strings such as "Fight !" or "PerfectKO" must match
		// character for character. The label then shows the translated waiting text rather than
		// the given string.
		label.enabled = ( text == "Waiting for player !" );   
        if (label.enabled)
        {
            label.text = TranslationManager.GetTranslationStatic("Waiting", "FightSystem");
        }
		fightImage.enabled = ( text == "Fight !" );
        perfectKO.enabled = (text == "PerfectKO");
        timeOutKO.enabled = (text == "TimeOutKO");
        // Both K.O variants use the separate simpleKO animator and skip the timeout refill.
        bool IsUsualKO = text == "K.O" || text == "DOUBLE K.O";
        simpleKO.gameObject.SetActive(IsUsualKO);
        if (IsUsualKO)
            simpleKO.SetTrigger("Show");
        else
        {
            // stay selects the Stay trigger on the main animator instead of Show.
            if (stay)
                _anim.SetTrigger("Stay");
            else
                _anim.SetTrigger("Show");

            _curTimeout = _timeOut;
            
        }
        
    }


    public void Init()
    {
        label.enabled = false;
        fightImage.enabled = false;
        perfectKO.enabled = false;
        timeOutKO.enabled = false;
        simpleKO.gameObject.SetActive(false);

        // Raised after every element is hidden; the null check skips the call when nothing is
        // subscribed.
        if (OnInfoDisplayed != null)
            OnInfoDisplayed();
    }

    void PlayFightSong()
    {
        // The gong plays only while the fight banner is shown.
        if (fightImage != null && fightImage.enabled == true)
            {
                SoundManager.PlayFX(SoundManager.FXSound.Gong,false,false,false);
            }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
