// Missing game type, written from its callers: item of ArenasPlanes, the three picture planes of an arena.
using System;
using UnityEngine;

[Serializable]
public class ArenaPlanes : BaseC
{
    public Sprite Arena
    {
        get { return GetObject<Sprite>("arena"); }
    }

    public Sprite Foreground
    {
        get { return GetObject<Sprite>("foreground"); }
    }

    public Sprite Background
    {
        get { return GetObject<Sprite>("background"); }
    }
}
