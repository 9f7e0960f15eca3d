// Stand-in for UnityEngine's rendering types (Camera, Screen, renderers, ParticleSystem, Canvas, CanvasGroup, GUI, Social UI); Unity is not on this machine, nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Width and height are settable here, with fixed defaults of 1080 by 1920, whereas in
        /// Unity they are read-only and report the real screen.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A camera looking down +z with no rotation; maps screen pixels to world units and back.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The active camera tagged MainCamera (else any active one); a default one is made when the scene has none.</summary>
        public static Camera main
        {
            get
            {
                // Unity's Camera.main returns null when no enabled camera is tagged MainCamera,
                // rather than falling back to another camera or creating one.
                Camera[] all = FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
                Camera cam = all.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault();
                if (cam != null) return cam;
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.AddComponent<Camera>();
            }
        }

        float HalfHeightAt(float distance) =>
            orthographic ? orthographicSize : distance * Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float hh = HalfHeightAt(p.z), hw = hh * aspect;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * hw, c.y + (p.y / Screen.height * 2f - 1f) * hh, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float d = p.z - c.z, hh = HalfHeightAt(d), hw = hh * aspect;
            return new Vector3(((p.x - c.x) / hw + 1f) * 0.5f * Screen.width, ((p.y - c.y) / hh + 1f) * 0.5f * Screen.height, d);
        }
    }

    public class Renderer : Component
    {
        Material material_;
        Material[] materials_;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get => material_ ??= new Material(); set => material_ = value; }
        /// <summary>
        /// Reading material returns the shared material itself, whereas Unity's Renderer.material
        /// makes and returns a copy for this renderer.
        /// </summary>
        public Material material { get => sharedMaterial; set => material_ = value; }
        public Material[] materials { get => materials_ ??= new[] { sharedMaterial }; set => materials_ = value; }
        protected virtual Vector3 LocalSize => Vector3.one;
        /// <summary>World-space box: the local size scaled by the transform, centred on its position.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(LocalSize, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        protected override Vector3 LocalSize => sprite != null ? sprite.bounds.size : Vector3.zero;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public int positionCount
        {
            get => points.Count;
            set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); }
        }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) => points[index];
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// Does nothing here, whereas Unity removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Like Unity's module: a copy that reads and writes the system it came from.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class GUI
    {
        /// <summary>
        /// Returns the text unchanged and draws nothing, whereas Unity draws the box and returns
        /// the text as edited.
        /// </summary>
        public static string TextArea(Rect position, string text) => text;
    }

    /// <summary>The social UI of the active platform (Google Play Games once activated); none by default.</summary>
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
        public static void ShowAchievementsUI() { if (Active != null) Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ShowAchievementsUI();
    }
}
