// Stand-in for the Beat Synchronizer asset (BeatObserver, SynchronizerData): plain state, no beats are counted.
using System;
using UnityEngine;

public class SynchronizerData
{
    [Flags]
    public enum BeatType
    {
        OnBeat = 1
    }
}

public class BeatObserver : MonoBehaviour
{
    [HideInInspector]
    public SynchronizerData.BeatType beatMask;
}
