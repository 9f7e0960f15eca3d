// Stand-in for UnityEngine's art assets (Sprite, Texture, Texture2D, Material); Unity is not on this machine, so they hold sizes and names, no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 100;
        public virtual int height { get; set; } = 100;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>Blank placeholders are 100x100 pixels at 100 pixels per unit, pivot in the middle (1x1 world units).</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Sprite() : this(null, new Rect(0f, 0f, 100f, 100f), new Vector2(50f, 50f), 100f) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivotPixels, float pixelsPerUnit)
        {
            this.texture = texture ?? new Texture2D((int)rect.width, (int)rect.height);
            this.rect = rect;
            pivot = pivotPixels;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        /// <summary>pivot is normalised (0..1) as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit);

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 centre = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(centre, size);
            }
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) { }
    }
}
