// Stand-in for UnityEngine.Rigidbody (Unity engine): keeps its state; forces change the stored velocity, no solver moves it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterations { get; set; } = 6;
        public int solverVelocityIterations { get; set; } = 1;
        public bool freezeRotation { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        bool m_Sleeping;

        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void Sleep() { m_Sleeping = true; }
        public void WakeUp() { m_Sleeping = false; }
        public bool IsSleeping() { return m_Sleeping; }

        public void ResetCenterOfMass() { centerOfMass = Vector3.zero; }
        public void ResetInertiaTensor() { inertiaTensor = Vector3.one; }

        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity; }
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) { return velocity; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            m_Sleeping = false;
            velocity += VelocityChange(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            angularVelocity += VelocityChange(torque, mode);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 delta = transform.position - explosionPosition;
            float dist = delta.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = dist > 1e-6f ? delta / dist : Vector3.up;
            dir = (dir + Vector3.up * upwardsModifier).normalized;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        Vector3 VelocityChange(Vector3 v, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Impulse: return v / m;
                case ForceMode.VelocityChange: return v;
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                default: return v * (Time.fixedDeltaTime / m);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Collider c = GetComponentInChildren<Collider>();
            return c != null ? c.ClosestPoint(position) : transform.position;
        }
    }
}
