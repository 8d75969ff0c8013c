// Stand-in for Unity's Rigidbody2D, ForceMode2D, RigidbodyType2D and RigidbodyConstraints2D (plain physics for this project's example; not Unity's code).
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    /// <summary>
    /// A body moved by PhysicsWorld.FixedStep. Position and rotation live in the transform;
    /// velocity (units/s), angular velocity (degrees/s) and the forces added since the last step live here.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        private RigidbodyType2D type = RigidbodyType2D.Dynamic;
        private Vector2 force;
        private float torque;
        private float? pendingRotation;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 centerOfMass { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static)
                {
                    velocity = Vector2.zero;
                    angularVelocity = 0f;
                }
            }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>World z rotation in degrees, in (-180, 180].</summary>
        public float rotation
        {
            get { return PhysicsWorld.WrapAngle(transform.eulerAngles.z); }
            set { SetRotation(value); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / SafeMass;
            }
            else
            {
                this.force += force;
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                angularVelocity += torque / SafeMass * Mathf.Rad2Deg;
            }
            else
            {
                this.torque += torque;
            }
        }

        /// <summary>Turns the body to the angle at the next fixed step.</summary>
        public void MoveRotation(float angle)
        {
            pendingRotation = angle;
        }

        private float SafeMass
        {
            get { return Mathf.Max(mass, 0.0001f); }
        }

        internal bool Movable
        {
            get { return type == RigidbodyType2D.Dynamic && (constraints & RigidbodyConstraints2D.FreezePosition) != RigidbodyConstraints2D.FreezePosition; }
        }

        internal float InverseMass
        {
            get { return Movable ? 1f / SafeMass : 0f; }
        }

        private void SetRotation(float angle)
        {
            var e = transform.eulerAngles;
            transform.eulerAngles = new Vector3(e.x, e.y, angle);
        }

        /// <summary>
        /// One fixed step: gravity and the accumulated force and torque (over mass, an inertia of mass x 1 m^2),
        /// then Unity's drag v *= 1 / (1 + drag * dt); constraints zero the frozen parts; then the transform moves.
        /// Kinematic bodies move by their velocity only; static bodies hold.
        /// </summary>
        internal void Step(float dt)
        {
            if (type == RigidbodyType2D.Dynamic)
            {
                float m = SafeMass;
                velocity += (PhysicsWorld.Gravity * gravityScale + force / m) * dt;
                angularVelocity += torque / m * Mathf.Rad2Deg * dt;
                velocity *= 1f / (1f + drag * dt);
                angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            force = Vector2.zero;
            torque = 0f;
            if (type == RigidbodyType2D.Static)
            {
                pendingRotation = null;
                return;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                velocity = new Vector2(0f, velocity.y);
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                velocity = new Vector2(velocity.x, 0f);
            }
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0)
            {
                angularVelocity = 0f;
            }
            if (velocity.x != 0f || velocity.y != 0f)
            {
                position += velocity * dt;
            }
            if (pendingRotation.HasValue)
            {
                SetRotation(pendingRotation.Value);
                pendingRotation = null;
            }
            else if (angularVelocity != 0f)
            {
                SetRotation(transform.eulerAngles.z + angularVelocity * dt);
            }
        }

        /// <summary>Moves the body by a joint's correction and counts the move in its velocity.</summary>
        internal void Shift(Vector2 delta, float dt)
        {
            position += delta;
            if (dt > 0f)
            {
                velocity += delta / dt;
            }
        }
    }
}
