// Stand-in for Unity's Physics2D queries, RaycastHit2D and LayerMask (plain physics for this project's example; not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>Unity's built-in layers and the project's layer "Wall" = 9 (AIBrain.WallLayerId); -1 for other names.</summary>
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                case "Wall": return 9;
                default: return -1;
            }
        }
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider2D collider { get; }
        public Vector2 point { get; }
        public float distance { get; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    /// <summary>Queries over the colliders' circles (see PhysicsWorld); triggers are hit too, as in Unity by default.</summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Unity's OverlapCircleAll also takes minDepth and maxDepth to keep only colliders within
        /// a z range; this stub has no depth arguments and ignores z.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var found = new List<Collider2D>();
            foreach (var c in PhysicsWorld.Colliders(layerMask))
            {
                if ((c.WorldCenter - point).magnitude <= radius + c.WorldRadius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The nearest collider the segment start..end (both world points) meets; distance 0 when start is inside one.
        /// </summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            // Unity's Linecast likewise takes minDepth and maxDepth; here every collider on a
            // masked layer counts whatever its z.
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            var d = end - start;
            float a = Vector2.Dot(d, d);
            foreach (var c in PhysicsWorld.Colliders(layerMask))
            {
                var m = start - c.WorldCenter;
                float r = c.WorldRadius;
                float cc = Vector2.Dot(m, m) - r * r;
                float t;
                if (cc <= 0f)
                {
                    t = 0f;
                }
                else
                {
                    if (a == 0f)
                    {
                        continue;
                    }
                    float b = Vector2.Dot(m, d);
                    float disc = b * b - a * cc;
                    if (b >= 0f || disc < 0f)
                    {
                        continue;
                    }
                    t = (-b - Mathf.Sqrt(disc)) / a;
                    if (t > 1f)
                    {
                        continue;
                    }
                }
                if (t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D(c, start + d * t, t * Mathf.Sqrt(a));
                }
            }
            return best;
        }
    }
}
