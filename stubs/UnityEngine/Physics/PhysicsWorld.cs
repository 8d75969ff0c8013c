// Stand-in for Unity's physics and visibility updates: the plain 2D physics step and the camera visibility messages for this project's example (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Called by the host: FixedStep after the FixedUpdate messages of each fixed step, FrameEnd after the frame's updates.
    /// </summary>
    internal static class PhysicsWorld
    {
        internal static readonly Vector2 Gravity = new Vector2(0f, -9.81f);

        private static HashSet<Pair> touching = new HashSet<Pair>();
        private static Dictionary<Renderer, bool> seen = new Dictionary<Renderer, bool>(ReferenceEqualityComparer.Instance);

        static PhysicsWorld()
        {
            Host.Resetting += () =>
            {
                touching = new HashSet<Pair>();
                seen = new Dictionary<Renderer, bool>(ReferenceEqualityComparer.Instance);
            };
        }

        internal static float WrapAngle(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f)
            {
                degrees -= 360f;
            }
            else if (degrees <= -180f)
            {
                degrees += 360f;
            }
            return degrees;
        }

        /// <summary>Colliders that take part: enabled, on active scene objects, on a layer in the mask.</summary>
        internal static List<Collider2D> Colliders(int layerMask = -1)
        {
            var list = new List<Collider2D>();
            foreach (var c in Host.ActiveComponents<Collider2D>())
            {
                if (c.Takes && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        internal static void FixedStep(float dt)
        {
            var hinges = new List<HingeJoint2D>();
            foreach (var hinge in Host.ActiveComponents<HingeJoint2D>())
            {
                if (hinge != null && hinge.enabled)
                {
                    hinge.Configure();
                    hinges.Add(hinge);
                }
            }
            foreach (var body in new List<Rigidbody2D>(Host.ActiveComponents<Rigidbody2D>()))
            {
                if (body != null)
                {
                    body.Step(dt);
                }
            }
            foreach (var hinge in hinges)
            {
                if (hinge != null && hinge.enabled)
                {
                    Hold(hinge, dt);
                }
            }
            foreach (var body in new List<Rigidbody>(Host.ActiveComponents<Rigidbody>()))
            {
                if (body != null)
                {
                    body.Step(dt);
                }
            }
            Contacts();
        }

        /// <summary>
        /// Moves the hinge's body (and the connected body, shared by inverse mass) so that its anchor sits on the
        /// connected anchor; the moves count in their velocities. Static, kinematic and position-frozen bodies stay.
        /// A hinge whose connected body is destroyed or inactive holds nothing.
        /// </summary>
        private static void Hold(HingeJoint2D hinge, float dt)
        {
            var body = hinge.attachedRigidbody;
            if (body == null)
            {
                return;
            }
            var other = hinge.connectedBody;
            if (!ReferenceEquals(other, null) && (other == null || !other.gameObject.activeInHierarchy))
            {
                return;
            }
            Vector2 target = hinge.ConnectedWorldPoint();
            Vector2 error = target - (Vector2)hinge.transform.TransformPoint(hinge.anchor);
            float wa = body.InverseMass;
            float wb = other != null ? other.InverseMass : 0f;
            if (wa + wb <= 0f || error == Vector2.zero)
            {
                return;
            }
            if (wa > 0f)
            {
                body.Shift(error * (wa / (wa + wb)), dt);
            }
            if (wb > 0f)
            {
                other.Shift(-error * (wb / (wa + wb)), dt);
            }
        }

        /// <summary>
        /// Every pair of circles that overlaps now and did not at the last step gets its messages: OnTriggerEnter2D
        /// when either is a trigger (needs a non-static body on one side), else OnCollisionEnter2D (needs a dynamic
        /// body on one side); a trigger pair that still overlaps gets OnTriggerStay2D. Colliders of one body, and
        /// bodies joined by an enabled joint, never pair.
        /// </summary>
        private static void Contacts()
        {
            var colliders = Colliders();
            var count = colliders.Count;
            var centers = new Vector2[count];
            var radii = new float[count];
            var bodies = new Rigidbody2D[count];
            for (int i = 0; i < count; i++)
            {
                centers[i] = colliders[i].WorldCenter;
                radii[i] = colliders[i].WorldRadius;
                bodies[i] = colliders[i].attachedRigidbody;
            }
            var joined = JoinedBodies();
            var now = new HashSet<Pair>();
            var entered = new List<(int, int)>();
            var stayed = new List<(int, int)>();
            for (int i = 0; i < count; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    var a = bodies[i];
                    var b = bodies[j];
                    if (a != null && ReferenceEquals(a, b))
                    {
                        continue;
                    }
                    if ((centers[i] - centers[j]).magnitude > radii[i] + radii[j])
                    {
                        continue;
                    }
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (trigger ? !(NonStatic(a) || NonStatic(b)) : !(Dynamic(a) || Dynamic(b)))
                    {
                        continue;
                    }
                    if (a != null && b != null && joined.Contains(new Pair(a, b)))
                    {
                        continue;
                    }
                    var pair = new Pair(colliders[i], colliders[j]);
                    now.Add(pair);
                    if (!touching.Contains(pair))
                    {
                        entered.Add((i, j));
                    }
                    else if (trigger)
                    {
                        stayed.Add((i, j));
                    }
                }
            }
            touching = now;
            foreach (var (i, j) in entered)
            {
                var a = colliders[i];
                var b = colliders[j];
                if (!a.Takes || !b.Takes)
                {
                    continue;
                }
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, bodies[i], "OnTriggerEnter2D", b);
                    Send(b, bodies[j], "OnTriggerEnter2D", a);
                }
                else
                {
                    var dir = centers[j] - centers[i];
                    float d = dir.magnitude;
                    var point = centers[i];
                    if (d > 0f)
                    {
                        dir /= d;
                        point = ((centers[i] + dir * radii[i]) + (centers[j] - dir * radii[j])) * 0.5f;
                    }
                    var va = bodies[i] != null ? bodies[i].velocity : Vector2.zero;
                    var vb = bodies[j] != null ? bodies[j].velocity : Vector2.zero;
                    Send(a, bodies[i], "OnCollisionEnter2D", new Collision2D(b, point, vb - va));
                    Send(b, bodies[j], "OnCollisionEnter2D", new Collision2D(a, point, va - vb));
                }
            }
            foreach (var (i, j) in stayed)
            {
                if (colliders[i].Takes && colliders[j].Takes)
                {
                    Send(colliders[i], bodies[i], "OnTriggerStay2D", colliders[j]);
                    Send(colliders[j], bodies[j], "OnTriggerStay2D", colliders[i]);
                }
            }
        }

        private static bool NonStatic(Rigidbody2D body)
        {
            return body != null && body.bodyType != RigidbodyType2D.Static;
        }

        private static bool Dynamic(Rigidbody2D body)
        {
            return body != null && body.bodyType == RigidbodyType2D.Dynamic;
        }

        private static HashSet<Pair> JoinedBodies()
        {
            var joined = new HashSet<Pair>();
            foreach (var joint in Host.ActiveComponents<Joint2D>())
            {
                if (joint != null && joint.enabled && joint.connectedBody != null)
                {
                    var body = joint.attachedRigidbody;
                    if (body != null)
                    {
                        joined.Add(new Pair(body, joint.connectedBody));
                    }
                }
            }
            return joined;
        }

        /// <summary>To the collider's object, and to its body's object when that is another one.</summary>
        private static void Send(Collider2D collider, Rigidbody2D body, string message, object value)
        {
            var go = collider.gameObject;
            go.SendMessage(message, value);
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, value);
            }
        }

        /// <summary>
        /// Visibility: a renderer counts as a circle of radius 0.5 x its largest scale around its position. When it
        /// leaves the main camera's view (or is disabled) its object gets OnBecameInvisible, when it enters,
        /// OnBecameVisible; the first check after it appears sends OnBecameVisible only if it is seen.
        /// Renderer.isVisible follows.
        /// </summary>
        internal static void FrameEnd()
        {
            var cam = Camera.main;
            var next = new Dictionary<Renderer, bool>(ReferenceEqualityComparer.Instance);
            var changes = new List<(Renderer, bool)>();
            foreach (var r in Host.ActiveComponents<Renderer>())
            {
                if (r == null)
                {
                    continue;
                }
                bool visible = IsSeen(cam, r);
                r.isVisible = visible;
                bool was;
                bool known = seen.TryGetValue(r, out was);
                next[r] = visible;
                if (known ? was != visible : visible)
                {
                    changes.Add((r, visible));
                }
            }
            seen = next;
            foreach (var (r, visible) in changes)
            {
                if (r != null && r.gameObject.activeInHierarchy)
                {
                    r.gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", null);
                }
            }
        }

        private static bool IsSeen(Camera cam, Renderer r)
        {
            if (cam == null || !r.enabled)
            {
                return false;
            }
            var s = r.transform.lossyScale;
            float radius = 0.5f * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            var local = cam.transform.InverseTransformPoint(r.transform.position);
            return Mathf.Abs(local.x) <= cam.orthographicSize * cam.aspect + radius
                && Mathf.Abs(local.y) <= cam.orthographicSize + radius;
        }

        /// <summary>An unordered pair of objects, compared by reference.</summary>
        private readonly struct Pair : System.IEquatable<Pair>
        {
            private readonly object first;
            private readonly object second;

            internal Pair(object a, object b)
            {
                first = a;
                second = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(first, other.first) && ReferenceEquals(second, other.second))
                    || (ReferenceEquals(first, other.second) && ReferenceEquals(second, other.first));
            }

            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(first)
                    ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(second);
            }
        }
    }
}
