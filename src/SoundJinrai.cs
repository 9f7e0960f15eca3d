/*
 * Pairs the inherited AudioClip with a Jinrai track value for serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundJinrai : Sound
{
    public SoundManager.JinraiSound track;
}
