// Stand-in for Unity's Collision2D and ContactPoint2D (plain physics for this project's example; not Unity's code).
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point)
        {
            this.point = point;
        }

        public Vector2 point { get; }
    }

    /// <summary>
    /// What OnCollisionEnter2D receives, seen from one side: collider and rigidbody are the other side's,
    /// gameObject is the other body's object (the other collider's object when it has no body),
    /// relativeVelocity is the other's velocity minus this side's.
    /// </summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Vector2 point, Vector2 relativeVelocity)
        {
            this.collider = collider;
            rigidbody = collider.attachedRigidbody;
            contacts = new[] { new ContactPoint2D(point) };
            this.relativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get; }
        public Rigidbody2D rigidbody { get; }
        public ContactPoint2D[] contacts { get; }
        public Vector2 relativeVelocity { get; }

        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; }
        }
    }
}
