/*
 * Settings popup that loads, applies and saves the music volume, effects volume and an in-game
 * notification switch through PlayerPrefs. Awake restores each stored value, or defaults to full
 * volume and notifications on. Each volume setter updates its slider, saves the preference and
 * sets an AudioMixer parameter. The effects setter also plays a test sound, rate-limited by a
 * countdown that Update decrements every frame.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class PopUpSettings : PopUp
{
    #region Public Variables

    /// <summary>
    /// Maps a 0 to 1 slider factor to a curve value, which the setters turn into decibels.
    /// </summary>
    public FloatCurve                                   dbCurve = null;

    public Slider                                       musicSlider = null;
    public Slider                                       fxSlider = null;

    public Toggle                                       notifToggle = null;
    public Text                                         notifText = null;

    public AudioMixer                                   mixer = null;

    public SoundComponent                               soundTesting = null;

    #endregion

    #region Protected Variables

    /// <summary>
    /// Seconds until the next test sound may play; starting at 0.25 means the SetFXVolume call in
    /// Awake plays no sound.
    /// </summary>
    float                                               _delayTesting = 0.25f;

    #endregion

    #region Configuration

    void Awake()
    {
        if(PlayerPrefs.HasKey("MusicVolume"))
        {
            SetMusicVolume(PlayerPrefs.GetFloat("MusicVolume"));
        }
        else
        {
            SetMusicVolume(1.0f);
        }

        if(PlayerPrefs.HasKey("FXVolume"))
        {
            SetFXVolume(PlayerPrefs.GetFloat("FXVolume"));
        }
        else
        {
            SetFXVolume(1.0f);
        }

        if (PlayerPrefs.HasKey("InGameNotif"))
        {
            // Any stored value other than 1 reads as off.
            notifToggle.isOn = PlayerPrefs.GetInt("InGameNotif") == 1;
            notifText.text = TranslationManager.GetTranslationStatic(notifToggle.isOn ? "On" : "Off", "Common");
        }
        else
        {
            notifToggle.isOn = true;
            notifText.text = TranslationManager.GetTranslationStatic("On", "Common");
            // Stores the default on first launch so later reads find the key.
            PlayerPrefs.SetInt("InGameNotif", 1);
        }
    }

    #endregion

    #region Life cycle

    void Update()
    {
        if(_delayTesting > 0.0f)
        {
            _delayTesting -= Time.deltaTime;
        }
    }

    #endregion

    #region Public Functions

    public void Hide()
    {
        GetComponent<Animator>().SetTrigger("Hide");
    }

    #endregion

    #region Event Management

    void SetMusicVolume(float factor)
    {
        musicSlider.value = factor;
        PlayerPrefs.SetFloat("MusicVolume", factor);
        PlayerPrefs.Save();

        float exp = dbCurve.curve.Evaluate(factor);
        // Decibels are (1 - curve value) * -80: a curve value of 1 gives 0 dB, 0.5 gives -40 dB
        // and 0 gives -80 dB.
        mixer.SetFloat("MusicVolume", (1.0f - exp) * -80.0f);
    }

    void SetFXVolume(float factor)
    {
        fxSlider.value = factor;
        PlayerPrefs.SetFloat("FXVolume", factor);
        PlayerPrefs.Save();

        float exp = dbCurve.curve.Evaluate(factor);
        mixer.SetFloat("FXVolume", (1.0f - exp) * -80.0f);

        // A slider drag fires many changes; the test sound plays at most once every 0.25 seconds.
        if (_delayTesting <= 0.0f)
        {
            soundTesting.PlaySound(0);
            _delayTesting = 0.25f;
        }
    }

    public void OnMusicVolumeChange(float value)
    {
        SetMusicVolume(value);
    }

    public void OnFXVolumeChange(float value)
    {
        SetFXVolume(value);
    }

    public void OnNotifToggle(bool value)
    {
        notifText.text = value ? TranslationManager.GetTranslationStatic("On", "Common") : TranslationManager.GetTranslationStatic("Off", "Common");
        PlayerPrefs.SetInt("InGameNotif", value ? 1 : 0);
        PlayerPrefs.Save();
    }

    #endregion
}
