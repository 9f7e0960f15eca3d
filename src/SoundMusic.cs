/*
 * Tags a Sound with the MusicSound key that SoundManager searches musics by.
 */
using System;

[Serializable]
public class SoundMusic : Sound
{
    public SoundManager.MusicSound track;
}
