// Stand-in for UnityEngine.Collider and its shapes (Unity engine): each collider answers by its world bounds (an axis-aligned box), no mesh or rotation detail.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool isTrigger;
        PhysicMaterial m_Material;

        public Collider()
        {
            PhysicsWorld.Register(this);
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (value)
                    PhysicsWorld.Register(this);
            }
        }

        internal override bool EngineEnabled { get { return m_Enabled; } }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            PhysicsWorld.Register(this);
        }

        internal override void EngineAwake()
        {
            base.EngineAwake();
            PhysicsWorld.Register(this);
        }

        // Live when it exists, is enabled and its GameObject is active in a scene (prefab assets are not).
        internal bool IsLive
        {
            get { return this && m_Enabled && gameObject != null && gameObject.IsLive; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject != null ? GetComponentInParent<Rigidbody>() : null; }
        }

        public PhysicMaterial sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public PhysicMaterial material
        {
            // Gives the same instance as sharedMaterial, unlike Unity, where reading material
            // gives the collider its own copy of a shared material.
            get { return m_Material; }
            set { m_Material = value; }
        }

        public Bounds bounds
        {
            get
            {
                // The box is computed even when the collider is disabled or its GameObject is
                // inactive, unlike Unity, which gives empty bounds then.
                PhysicsGeometry.GetWorldBox(this, transform.position, transform.rotation, out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // The world box of the shape for a given pose of the transform (ComputePenetration and the bounds).
        internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            PhysicsGeometry.GetWorldBox(this, transform.position, transform.rotation, out Vector3 min, out Vector3 max);
            return PhysicsGeometry.ClampToBox(position, min, max);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!IsLive)
                return false;
            return PhysicsGeometry.RaycastCollider(this, ray.origin, ray.direction, maxDistance, 0f, Vector3.zero, false, out hitInfo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = size;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = new Vector3(radius * 2f, radius * 2f, radius * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        // 0 = X, 1 = Y, 2 = Z.
        public int direction = 1;

        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            float d = radius * 2f;
            float h = Mathf.Max(height, d);
            s = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            if (sharedMesh != null)
            {
                Bounds b = sharedMesh.bounds;
                c = b.center;
                s = b.size;
            }
            else
            {
                c = Vector3.zero;
                s = Vector3.zero;
            }
        }
    }
}
