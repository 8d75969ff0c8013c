// Stand-in for Unity's 3D Rigidbody and ForceMode, only the spin ExampleWheelController uses (plain physics for this project's example; not Unity's code).
namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5
    }

    /// <summary>
    /// Spins only: torques added since the last fixed step raise angularVelocity (radians/s) in that step
    /// (mass and inertia taken as 1), Unity's angular drag 0.05 slows it, and maxAngularVelocity caps it.
    /// The transform is not turned.
    /// </summary>
    public class Rigidbody : Component
    {
        private Vector3 torque;

        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>A torque in the body's own axes.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            this.torque += transform.rotation * torque;
        }

        internal void Step(float dt)
        {
            var w = (angularVelocity + torque * dt) * (1f / (1f + 0.05f * dt));
            torque = Vector3.zero;
            if (w.magnitude > maxAngularVelocity)
            {
                w = w.normalized * maxAngularVelocity;
            }
            angularVelocity = w;
        }
    }
}
