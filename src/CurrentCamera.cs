// Missing game type, written from its callers: the camera the fight is seen through (for screen positions of effects).
using UnityEngine;

public static class CurrentCamera
{
    public static Camera Camera
    {
        get { return UnityEngine.Camera.main; }
    }
}
