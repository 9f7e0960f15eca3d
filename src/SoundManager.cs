/*
 * Keeps one persistent audio manager that plays clips through one AudioSource per AudioGroup and
 * picks background music from the active scene. Callers use the static PlayUI, PlayFX, PlayMusic
 * and PlayJinrai helpers. These look up a clip by enum key in the matching inspector list and send
 * it to the AudioSource whose index equals the AudioGroup value. Music changes take two steps:
 * OnLevelWasLoaded sets nextPlayingMusic and ChangeMusicWithTransition fires an animator trigger.
 * SwitchMusicAtTransition then stops the music source and starts the pending track looped,
 * recording it as currentPlayingMusic. Start applies the saved music and FX volumes to the mixer
 * once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Only the first instance survives, because later copies destroy their own GameObject in Awake, so
/// the static instance keeps pointing at the first one.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Each value is cast to int and used as an index into audioGroups, so Music, UI, FX and Jinrai
    /// must match the first four array elements in that order.
    /// </summary>
    public enum AudioGroup
    {
        Music,
        UI,
        FX,
        Jinrai,

        None
    }

	public enum UISounds
	{
		Tap,
		Click,
		Popup,
		Delete,
		Add,
		Switch,
		Open,
		Close,
		Cancel,
		Selected,
		ChangePanel,
		SymbolChoice,
		AttackOK,
		AttackNOK,
		DefenseOK,
		DefenseNOK,
		TapSplashScreen,
		DrawOK,
		DrawNOK,
		Jinrai,
		TimerBarPop,
        SymbolRock,
        SymbolPaper,
        SymbolScissors,
        Gambling,
        Equip,
        Unequip,
        Forge,
        GamblingButton,
        GamblingFeedback,
        JinraiButton,
        PurchaseSound,

        /// <summary>
        /// Sentinel value: the UISounds Play overload returns without a lookup when given None.
        /// </summary>
        None
	}

    public enum FXSound
    {
        JANKENPON,
        WinSymbol,
        LooseSymbol,
        HammerHit,
        ShieldImpact,
        Hit,

        HitDefended,
        OpponentFound,
        KO,

        IntroJinrai,
        DefaultProjectile,
        Gong,
        GongEnd,

        PandaAtkOk,
        PandaRoadTripExplosion,
        DragonAtkOk,
        Dash,
        KitsyAtkOk,

        ScissorsFX1,
        ScissorsFX2,
        ScissorsFX3,

        RockFX1,
        RockFX2,

        PaperFX1,
        PaperFX2,
        PaperFX3,
        PaperFX4,

        BearuAtkOk,
        HyenaAtkOk,
        HyenaAtkOkStart,

        /// <summary>
        /// Sentinel value: Play skips None, but PlayRandomFX still searches fX for it and stays
        /// silent when nothing matches.
        /// </summary>
        None
    }

    public enum JinraiSound
    {
        DefaultHeal,
        DefaultCurse,
        DefaultAttack,
        DefaultMelee,

        Chicken,
        JuggernautSatelite,
        WahsingMachine,
        FifoShuriken,
        BirdySwordsBox,
        ChickenExplosion,
        BirdyCage,
        FifoScarecrow,
        BirdyCAC,
        JuggernautCAC,

        PandaRoadTrip,
        PandaFireMen,
        PandaOverload,
        PandaKapoera,
        PandaTag,

        DragonRip,
        Dragon7thDragon,
        DragonDarkSoul,
        DragonBanish,
        DragonBirthGift,

        BirdyOctopus,
        BirdyHatTrick,

        KitsyCuddle,
        KitsyUnicornPower,
        KitsyDreamsBarrier,
        KitsySunHeat,
        KitsyStorm,
        FifoSlightDisrupt,
        FifoKamiForce,
        JuggernautFightFury,
        JuggernautShieldBreaker,
        StitchMutilation,
        StitchSavageRushRush,
        StitchSavageRushFight,
        StitchForceOfNature,
        StitchForestSoul,
        StitchBrambles,
        BearuPiePrank,
        BearyJuggling,
        BearuTargetedCat,
        BearuHappyTrick,
        BearuClownPrank,
        HyenaJRAtk,
        HyenaJRCAC,
        HyenaJRDef,
        HyenaJRGood,
        HyenaJRBad,
        HyenaJRAtkExplo,
        
        /// <summary>
        /// Sentinel value: the JinraiSound Play overload returns without a lookup when given None.
        /// </summary>
        None
    }

    public enum MusicSound
    {
        SplashScreen,
        MainMenu,
        Dojo,
        Room,
        Parchment,
        Tower,
        Armory,
        Garden,
        Fight,
        PhasePre0,
        Phase0,
        Phase4,
        Win,
        Loose,
        Shop,
        Gambling,
        MiniGame,
        WonGame,
        LostGame,

        /// <summary>
        /// Sentinel value used as the starting value of the Phase4 choice; Play ignores it.
        /// </summary>
        None
    }

    /// <summary>
    /// Maps a saved volume preference to the factor val in Start, where 1 gives no attenuation on
    /// the mixer and 0 gives -80.
    /// </summary>
    public FloatCurve dbCurve;
    public AudioMixer mixer;
	public Animator anim;
    /// <summary>
    /// Indexed by (int)AudioGroup; every Play, Stop, Pause and fade path reads this array with that
    /// cast.
    /// </summary>
    public AudioSource[] audioGroups;
    /// <summary>
    /// Set in Awake; the static helpers return silently while it is null, so sounds requested
    /// before Awake are dropped.
    /// </summary>
    public static SoundManager instance;
	/// <summary>
	/// Searched by track with List.Find, so only the first entry for a key is used; fX is the only
	/// list read with FindAll, which lets several clips share one FXSound.
	/// </summary>
	public List<SoundMusic> musics;
    public List<SoundUI> uiFX;
    public List<SoundFX> fX;
    public List<SoundJinrai> jinrai;

    /// <summary>
    /// Set by Play(MusicSound) and cleared when the music is stopped; ChangeMusicWithTransition
    /// compares its clip name to skip transitions that would restart the same music.
    /// </summary>
    private SoundMusic currentPlayingMusic;
    /// <summary>
    /// Track chosen for the current scene, waiting to be started by SwitchMusicAtTransition; null
    /// means the scene has no music.
    /// </summary>
    private SoundMusic nextPlayingMusic;

    public void Awake ()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            // Scene music is chosen before instance is assigned; this works because the call only
            // touches this object's own fields.
            OnLevelWasLoaded(0);
            instance = this;
            DontDestroyOnLoad(gameObject);
            gameObject.tag = "Destroy-Zone";
        }
    }

    private void Start ()
    {
        // Music
        float val = 0;
        // Without a saved key val stays 1, so the group starts at full volume.
        if(PlayerPrefs.HasKey("MusicVolume"))
        {
            val = dbCurve.curve.Evaluate(PlayerPrefs.GetFloat("MusicVolume"));
        }
        else
        {
            val = 1;
        }
        // Attenuation is (1 - val) * -80: val 1 gives 0, val 0.5 gives -40, val 0 gives -80; val
        // is not clamped, so curve outputs above 1 give a positive value.
        mixer.SetFloat("MusicVolume", (1 - val) * -80);

        // FX
        if(PlayerPrefs.HasKey("FXVolume"))
        {
            val = dbCurve.curve.Evaluate(PlayerPrefs.GetFloat("FXVolume"));
        }
        else
        {
            val = 1;
        }
        mixer.SetFloat("FXVolume", (1 - val) * -80);
    }

    private void OnLevelWasLoaded(int level)
    {
        Scene scene = SceneManager.GetActiveScene();

        string sceneName = scene.name;


        // In the main menu scene the navigator state replaces the scene name, so menu states such
        // as MainMenu, Tower or Armory select music through the same switch.
        if (sceneName == "Main Menu")
        {
            sceneName = MenusNavigator.GetCurrentStateStatic().ToString();
        }

        switch (sceneName)
        {
            case "Dravoria Splashscreen":
                // If musics has no entry for the track, Find returns null and
                // ChangeMusicWithTransition stops the music instead of starting a transition.
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.SplashScreen; });
                ChangeMusicWithTransition();
                break;

            case "SplashScreen":
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.SplashScreen; });
                ChangeMusicWithTransition();
                break;

            case "MainMenu":
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.MainMenu; });
                ChangeMusicWithTransition();
                break;

            case "Tower":

                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.Tower; });
                ChangeMusicWithTransition();
                break;

            case "Armory":
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.Armory; });
                ChangeMusicWithTransition();
                break;

            case "Arena":
                // The Arena scene starts on the PhasePre0 track, not Fight.
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.PhasePre0; });
                ChangeMusicWithTransition();
                break;

            case "Phase0":
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.Phase0; });
                ChangeMusicWithTransition();
                break;

            case "SystemFight":
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.Fight; });
                ChangeMusicWithTransition();
                break;

            case "Phase4":
                // Without a FighterManager nothing changes here, so the previous music keeps
                // playing.
                if(FighterManager.instance != null)
                {
                    SoundManager.MusicSound music = SoundManager.MusicSound.None;
                    if(FighterManager.instance.IsP1Winner)
                    {
                        music = SoundManager.MusicSound.WonGame;                   
                    }
                    else
                    {
                        music = SoundManager.MusicSound.LostGame;
                    }
                    nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == music; });
                    ChangeMusicWithTransition();

                    // The Phase4 loop starts once the win or loss track has run its full length;
                    // this reads nextPlayingMusic.clip, so musics must hold a WonGame or LostGame
                    // entry, and the method name string must match SwitchToP4Music.
                    Invoke("SwitchToP4Music", nextPlayingMusic.clip.length);
                }
                break;

            case "GamblingMachine":
                nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.Gambling; });
                ChangeMusicWithTransition();
                break;

            // Only the pending track is cleared; no transition is triggered, so the current music
            // keeps playing until something else stops it.
            default:
                nextPlayingMusic = null;
                break;
        }
    }

    private void SwitchToP4Music()
    {
        nextPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == SoundManager.MusicSound.Phase4; });
        ChangeMusicWithTransition();
    }

    public void Play(AudioClip clip, AudioGroup group, bool loop = false, bool stopAndPlay = false)
    {
        // Loop is set on the shared group source before playing, so it also carries over to later
        // plays on that source.
        audioGroups[(int)group].loop = loop;
        if(stopAndPlay)
        {
            // Stopping also cuts any one-shots still sounding on this source.
            audioGroups[(int)group].Stop();
        }
        // Music replaces the source clip so only one track plays; other groups use PlayOneShot, so
        // overlapping sounds layer on one source without changing its clip.
        if (group == AudioGroup.Music)
        {
            audioGroups[(int)group].clip = clip;
            audioGroups[(int)group].Play();
        }
        else
        {
            audioGroups[(int)group].PlayOneShot(clip);
        }
    }

    public void Play(UISounds track, AudioGroup group, bool loop = false, bool stopAndPlay = false)
    {
        if (track != UISounds.None)
        {
            try
            {
                // A missing entry makes Find return null, and reading .clip throws; the catch
                // turns that into a log message and no sound.
                AudioClip clip = uiFX.Find(delegate (SoundUI s) { return s.track == track; }).clip;
                Play(clip, group, loop, stopAndPlay);
            }
            catch (Exception exception)
            {
                Debug.Log("cant find audioclip " + track);
            }
        }
    }

    public void Play(FXSound track, AudioGroup group, bool loop = false, bool stopAndPlay = false)
    {
        if (track != FXSound.None)
        {
            try
            {
                AudioClip clip = fX.Find(delegate (SoundFX s) { return s.track == track; }).clip;
                Play(clip, group, loop, stopAndPlay);
            }
            catch (Exception exception)
            {
                Debug.Log("cant find audioclip " + track);
            }
        }
    }

    public void Play(MusicSound track, AudioGroup group, bool loop = false, bool stopAndPlay = false)
    {
        if (track != MusicSound.None)
        {
            try
            {

                // currentPlayingMusic is assigned before the clip is read, so a failed lookup
                // leaves it null, which makes the next ChangeMusicWithTransition treat any music
                // as new.
                currentPlayingMusic = (SoundMusic)musics.Find(delegate (SoundMusic s) { return s.track == track; });
                AudioClip clip = currentPlayingMusic.clip;
                Play(clip, group, loop, stopAndPlay);
            }
            catch (Exception exception)
            {
                Debug.Log("cant find audioclip " + track);
            }
        }
    }

    public void Play(JinraiSound track, AudioGroup group, bool loop = false, bool stopAndPlay = false)
    {
        if (track != JinraiSound.None)
        {
            try
            {
                AudioClip clip = jinrai.Find(delegate (SoundJinrai s) { return s.track == track; }).clip;
                Play(clip, group, loop, stopAndPlay);
            }
            catch (Exception exception)
            {
                Debug.Log("cant find audioclip " + track);
            }
        }
    }

    public void PlayRandomFX(FXSound track, bool loop = false, bool stopAndPlay = false)
    {
        // Collects every entry with this key; with 3 matches Random.Range(0, 3) returns 0, 1 or 2,
        // since the int upper bound is exclusive.
        List<SoundFX> clips = fX.FindAll(delegate (SoundFX s) { return s.track == track; });
        if (clips != null && clips.Count > 0)
        {
            int ran = UnityEngine.Random.Range(0, clips.Count);
            Play(clips[ran].clip, AudioGroup.FX, loop, stopAndPlay);
        }
    }

    public void Stop(AudioGroup group)
    {
        audioGroups[(int)group].Stop();
    }

    public void Pause(AudioGroup group)
    {
        audioGroups[(int)group].Pause();
    }

    public void FadeOut(AudioGroup group)
    {
		// Jinrai and None have no fade trigger, so fading them does nothing.
		switch (group) 
		{
		case AudioGroup.Music:
			anim.SetTrigger ("FOMusic");
			break;
		case AudioGroup.UI:
			anim.SetTrigger ("FOUI");
			break;
		case AudioGroup.FX:
			anim.SetTrigger ("FOFX");
			break;
		}
    }

    public void OnFadeEnd (AudioGroup group)
    {
        // Stops the group's source whatever the group, even though the switch below takes no
        // action for any case.
        audioGroups[(int)group].Stop();
        switch (group)
        {
			case AudioGroup.Music:
				break;
			case AudioGroup.UI:
				break;
			case AudioGroup.FX:
				break;
			case AudioGroup.Jinrai:
				break;
        }
    }

    public void ChangeMusicWithTransition()
    {
        // With no pending track the music stops at once, without the animator transition.
        if(nextPlayingMusic == null)
        {
            AudioGroup group = AudioGroup.Music;

            audioGroups[(int)group].Stop();
            currentPlayingMusic = null;
        }
        else
        {
            // Compared by clip name, so reloading a scene with the same music leaves it playing
            // instead of restarting it.
            if (currentPlayingMusic == null || currentPlayingMusic.clip.name != nextPlayingMusic.clip.name)
            {
                anim.SetTrigger("TransitionMusic");
            }
        }   
    }

    public void SwitchMusicAtTransition()
    {
        AudioGroup group = AudioGroup.Music;

        audioGroups[(int)group].Stop();
        if(nextPlayingMusic != null)
        {
            // Playing by track goes through Play(MusicSound), which updates currentPlayingMusic;
            // loop keeps it repeating and stopAndPlay restarts the source.
            Play(nextPlayingMusic.track, group, true, true);
        }
    }

    public static void PlayUI(UISounds track, bool loop = false, bool stopAndPlay = false)
    {
        // Calls made before a SoundManager exists are dropped without a log.
        if (instance == null)
        {
            return;
        }
        try
        {
            instance.Play(track, AudioGroup.UI, loop, stopAndPlay);
        }
        catch (Exception exception)
        {
            Debug.Log("cant find audioclip " + track);
        }
           
    }

    public static void PlayFX(FXSound track, bool loop = false, bool stopAndPlay = false, bool random = false)
    {
        if (instance == null)
        {
            return;
        }
        try
        {
            // Random picks among all fX entries sharing the key and always uses the FX group,
            // ignoring any other group choice.
            if(random)
            {
                instance.PlayRandomFX(track, loop, stopAndPlay);
            }
            else
            {
                instance.Play(track, AudioGroup.FX, loop, stopAndPlay);
            }
        }
        catch (Exception exception)
        {
            Debug.Log("cant find audioclip " + track);
        }
        
    }

    public static void PlayMusic(MusicSound track, bool loop = false, bool stopAndPlay = false)
    {
        if (instance == null)
        {
            return;
        }
        try
        {
            instance.Play(track, AudioGroup.Music, loop, stopAndPlay);
        }
        catch (Exception exception)
        {
            Debug.Log("cant find audioclip " + track);
        }
    }

    public static void PlayJinrai(JinraiSound track, bool loop = false, bool stopAndPlay = false)
    {
        if (instance == null)
        {
            return;
        }
        try
        {
            instance.Play(track, AudioGroup.Jinrai, loop, stopAndPlay);
        }
        catch (Exception exception)
        {
            Debug.Log("cant find audioclip " + track);
        }
    }

    
        
    public static void OnLevelLoaded ()
    {
        if (instance == null)
        {
            return;
        }
        // Re-runs scene music selection for the active scene; in the main menu the result depends
        // on the navigator state at the moment of the call.
        instance.OnLevelWasLoaded(0);
    }
}
