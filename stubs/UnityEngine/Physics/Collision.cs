// Stand-in for UnityEngine.Collision and UnityEngine.ContactPoint (Unity engine): what OnCollision* receives.
using System.Collections;

namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_OtherCollider;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider otherCollider { get { return m_OtherCollider; } }
    }

    public class Collision : IEnumerable
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        /// <summary>
        /// Unity's Collision also has an impulse, which this stub does not keep.
        /// </summary>
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : (m_Collider != null ? m_Collider.transform : null); } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Component body { get { return (Component)rigidbody ?? m_Collider; } }
        public int contactCount { get { return m_Contacts.Length; } }
        public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
        public ContactPoint GetContact(int index)
        {
            return m_Contacts[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Contacts.GetEnumerator();
        }
    }
}
