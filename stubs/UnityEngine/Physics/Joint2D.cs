// Stand-in for Unity's Joint2D, AnchoredJoint2D, HingeJoint2D and SpringJoint2D (plain physics for this project's example; not Unity's code).
namespace UnityEngine
{
    /// <summary>
    /// A joint on the object of a Rigidbody2D. While enabled, its body and connectedBody do not collide
    /// (Unity's default).
    /// </summary>
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponent<Rigidbody2D>(); }
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        private bool configured;
        private Rigidbody2D configuredFor;
        private Vector2 connected;

        /// <summary>Local point on this body.</summary>
        public Vector2 anchor { get; set; }

        /// <summary>Takes the connected anchor from the current poses once per connected body (before the bodies move).</summary>
        internal void Configure()
        {
            var other = connectedBody;
            if (!configured || !ReferenceEquals(configuredFor, other))
            {
                Vector2 here = transform.TransformPoint(anchor);
                connected = other != null ? (Vector2)other.transform.InverseTransformPoint(here) : here;
                configured = true;
                configuredFor = other;
            }
        }

        internal Vector2 ConnectedWorldPoint()
        {
            Configure();
            var other = connectedBody;
            return other != null ? (Vector2)other.transform.TransformPoint(connected) : connected;
        }
    }

    /// <summary>
    /// Keeps its body's anchor on the connected body's anchor (PhysicsWorld). Limits and motor are flags only.
    /// </summary>
    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        public bool useLimits { get; set; }
        public bool useMotor { get; set; }
    }

    /// <summary>Holds its flags only; it pulls nothing.</summary>
    public sealed class SpringJoint2D : AnchoredJoint2D
    {
    }
}
