/*
 * Lets scene objects trigger audio through SoundManager. SoundComponent forwards its loop and
 * stopAndPlay flags, together with either a track picked by its group or one passed in. SoundFX
 * pairs an FX track value with a clip.
 */
using System;
using UnityEngine;

public class SoundComponent : MonoBehaviour 
{
	public bool loop;
    public bool stopAndPlay;
	public bool stopSoundAtDestruction;
	public SoundManager.AudioGroup group = SoundManager.AudioGroup.UI;
	public SoundManager.FXSound trackFX = SoundManager.FXSound.HammerHit;
	public SoundManager.MusicSound trackMusic = SoundManager.MusicSound.PhasePre0;
	public SoundManager.UISounds trackUI = SoundManager.UISounds.Click;
	public SoundManager.JinraiSound trackJinrai = SoundManager.JinraiSound.None;

	/// <summary>
	/// Only isRandom equal to 1 passes true as the last PlayFX argument, and only for the FX group.
	/// The None group plays nothing.
	/// </summary>
	public void PlaySound(int  isRandom)
	{
		switch (group)
		{
		case SoundManager.AudioGroup.Music:
			SoundManager.PlayMusic(trackMusic, loop, stopAndPlay);
			break;
		case SoundManager.AudioGroup.UI:
			SoundManager.PlayUI(trackUI, loop, stopAndPlay);
			break;
		case SoundManager.AudioGroup.FX:
			SoundManager.PlayFX(trackFX, loop, stopAndPlay, isRandom == 1);
			break;
        case SoundManager.AudioGroup.Jinrai:
            SoundManager.PlayJinrai(trackJinrai, loop, stopAndPlay);
            break;
		case SoundManager.AudioGroup.None:
		default:
			break;
		}
	}

	public void PlayAJinraiSound(SoundManager.JinraiSound trackName)
	{
		SoundManager.PlayJinrai(trackName, loop, stopAndPlay);
	}

	public void PlayAFXSound(SoundManager.FXSound trackName)
	{
		SoundManager.PlayFX(trackName, loop, stopAndPlay, false);
	}

	/// <summary>
	/// Calls the SoundManager instance directly and returns without sound if none exists.
	/// </summary>
	public void PlayHammerSound()
	{
		if (SoundManager.instance == null)
		{
			return;
		}
		SoundManager.instance.Play(SoundManager.FXSound.HammerHit, SoundManager.AudioGroup.FX, loop, stopAndPlay);
	}

	/// <summary>
	/// Stops the whole configured group, not one track, and does nothing without a SoundManager
	/// instance.
	/// </summary>
	public void StopSound()
	{
		if (SoundManager.instance == null)
		{
			return;
		}
		SoundManager.instance.Stop(group);
	}
}

[Serializable]
public class SoundFX : Sound
{
	public SoundManager.FXSound track;
}
