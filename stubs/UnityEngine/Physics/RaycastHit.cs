// Stand-in for UnityEngine.RaycastHit (Unity engine): the answer of a ray or shape query.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;
        internal Vector2 m_UV;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public int colliderInstanceID { get { return m_Collider != null ? m_Collider.GetInstanceID() : 0; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                if (rb != null)
                    return rb.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
        /// <summary>
        /// Unity fills this for MeshCollider hits; here only m_UV gives it.
        /// </summary>
        public Vector2 textureCoord { get { return m_UV; } }
    }
}
