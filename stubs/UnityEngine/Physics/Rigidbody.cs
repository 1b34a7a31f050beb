// Stand-in for UnityEngine.Rigidbody (Unity engine): keeps its state; forces change the stored velocity, no solver moves it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            // Setting position moves the transform at once here; in Unity a Rigidbody.position
            // change is applied at the next physics step.
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            velocity += VelocityChange(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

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
    }
}
