// Stand-in for UnityEngine.Time (Unity is not on this machine): a clock driven by the engine host's fixed frame step.
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return Engine.time; } }
        public static float unscaledTime { get { return Engine.unscaledTime; } }
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static float unscaledDeltaTime { get { return Engine.unscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return Engine.realtime; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get { return Engine.FrameStep; } set { } }
        public static int frameCount { get { return Engine.frameCount; } }
    }
}
