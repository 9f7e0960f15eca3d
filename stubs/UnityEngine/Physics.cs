// Stand-in for UnityEngine's physics components (colliders, Rigidbody); Unity is not on this machine, nothing is simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        protected virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>World-space box from the local box, the transform's scale and position.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds b = LocalBounds;
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(b.size, s);
                return new Bounds(transform.position + Vector3.Scale(b.center, s),
                    new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Bounds LocalBounds => new Bounds(center, size);
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public enum ForceMode { Impulse = 1 }

    /// <summary>Keeps velocity; AddForce changes it as Unity would (an impulse).</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force / mass;
        }
    }
}
