/*
 * Serializable abstract base that gives each sound entry its AudioClip; subclasses add the track
 * enum.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class Sound
{
	public AudioClip clip; 
}
