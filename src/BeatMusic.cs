// Missing game type, written from its callers: item of BeatMusics (parchment creator tool; only its id is read).
using System;

[Serializable]
public class BeatMusic : BaseC
{
}
