// Missing game type, written from its callers: the debug scene's object that tells a debug fighter which animation to play.
using UnityEngine;

public class SpiritAnimationDebug : MonoBehaviour
{
    public SpiritAnimation animation;

    public SpiritAnimation GetAnim()
    {
        return animation;
    }
}
