// Stand-in for Unity's Collider2D, BoxCollider2D, CircleCollider2D, PolygonCollider2D and PhysicsMaterial2D (plain physics for this project's example; not Unity's code).
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
    }

    /// <summary>
    /// Every collider counts as a circle around its world offset (PhysicsWorld, Physics2D).
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent, as in Unity.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal Vector2 WorldCenter
        {
            get { return transform.TransformPoint(offset); }
        }

        /// <summary>Radius of the circle the collider counts as, in world units.</summary>
        internal virtual float WorldRadius
        {
            get { return 0f; }
        }

        internal float MaxScale
        {
            get
            {
                var s = transform.lossyScale;
                return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        /// <summary>Enabled, on an active object, not destroyed.</summary>
        internal bool Takes
        {
            get { return this != null && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override float WorldRadius
        {
            get { return radius * MaxScale; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        /// <summary>Half the diagonal of the scaled box.</summary>
        internal override float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return 0.5f * new Vector2(size.x * s.x, size.y * s.y).magnitude;
            }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
        };

        /// <summary>Distance from the offset to the farthest scaled point.</summary>
        internal override float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                float r = 0f;
                if (points != null)
                {
                    foreach (var p in points)
                    {
                        r = Mathf.Max(r, new Vector2(p.x * s.x, p.y * s.y).magnitude);
                    }
                }
                return r;
            }
        }
    }
}
