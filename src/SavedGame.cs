/*
 * Serializable holder for playing time and load time.
 */
using System;
using UnityEngine;

[Serializable]
public class SavedGame
{
    TimeSpan mPlayingTime;
    DateTime mLoadedTime;
}
