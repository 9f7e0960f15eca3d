/*
 * Tags a Sound with the UISounds key that SoundManager searches uiFX by.
 */
using System;

[Serializable]
public class SoundUI : Sound
{
    public SoundManager.UISounds track;
}
