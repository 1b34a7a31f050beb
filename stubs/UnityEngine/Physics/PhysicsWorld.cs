// Stand-in helper for UnityEngine physics (Unity engine): the registry of colliders, the query loops and the
// OnTrigger*/OnCollision* messages sent after FixedUpdate from the bounds that overlap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal struct OverlapShape
    {
        internal int kind; // 0 sphere, 1 capsule, 2 box
        internal Vector3 a;
        internal Vector3 b;
        internal float radius;

        internal static OverlapShape Sphere(Vector3 p, float r) { return new OverlapShape { kind = 0, a = p, radius = r }; }
        internal static OverlapShape Capsule(Vector3 p0, Vector3 p1, float r) { return new OverlapShape { kind = 1, a = p0, b = p1, radius = r }; }

        /// <summary>
        /// The rotated box is widened to the axis-aligned box that holds it, so shapes near its
        /// corners can count as touching; Unity's OverlapBox tests the rotated box itself.
        /// </summary>
        internal static OverlapShape Box(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            PhysicsGeometry.OrientedHalfExtents(halfExtents, orientation, out Vector3 e);
            return new OverlapShape { kind = 2, a = center - e, b = center + e };
        }

        internal bool Touches(Vector3 min, Vector3 max)
        {
            switch (kind)
            {
                case 0: return PhysicsGeometry.SqrDistanceToBox(a, min, max) <= radius * radius;
                case 1: return PhysicsGeometry.SqrDistanceSegmentBox(a, b, min, max) <= radius * radius;
                default: return PhysicsGeometry.BoxesOverlap(a, b, min, max);
            }
        }
    }

    internal static class PhysicsWorld
    {
        static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly HashSet<Collider> s_Known = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
        static readonly HashSet<int> s_IgnoredLayers = new HashSet<int>();
        static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();
        static Dictionary<long, Contact> s_NextContacts = new Dictionary<long, Contact>();
        static bool s_Hooked;

        struct Contact
        {
            internal Collider a;
            internal Collider b;
            internal bool trigger;
        }

        static void Hook()
        {
            if (s_Hooked)
                return;
            s_Hooked = true;
            EngineHost.onPhysics += Step;
        }

        internal static void Register(Collider c)
        {
            Hook();
            if (ReferenceEquals(c, null))
                return;
            if (s_Known.Add(c))
                s_Colliders.Add(c);
        }

        // Live colliders now; the dead are dropped. Colliders made without the lifecycle hooks are found by a scan.
        internal static List<Collider> Live()
        {
            var live = new List<Collider>(s_Colliders.Count);
            for (int i = s_Colliders.Count - 1; i >= 0; i--)
            {
                Collider c = s_Colliders[i];
                if (!c)
                {
                    s_Known.Remove(c);
                    s_Colliders.RemoveAt(i);
                    continue;
                }
                if (c.IsLive)
                    live.Add(c);
            }
            live.Reverse();
            return live;
        }

        static void Rescan()
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>(true))
                Register(c);
        }

        static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y)
            {
                int t = x; x = y; y = t;
            }
            return ((long)x << 32) ^ (uint)y;
        }

        internal static void IgnorePair(Collider a, Collider b, bool ignore)
        {
            if (a == null || b == null)
                return;
            if (ignore)
                s_IgnoredPairs.Add(PairKey(a, b));
            else
                s_IgnoredPairs.Remove(PairKey(a, b));
        }

        internal static bool IsIgnored(Collider a, Collider b)
        {
            return a != null && b != null && s_IgnoredPairs.Contains(PairKey(a, b));
        }

        static int LayerKey(int l1, int l2) { return Math.Min(l1, l2) * 64 + Math.Max(l1, l2); }
        internal static bool LayersIgnored(int l1, int l2) { return s_IgnoredLayers.Contains(LayerKey(l1, l2)); }

        static bool Passes(Collider c, int layerMask, QueryTriggerInteraction qti)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0)
                return false;
            if (c.isTrigger)
            {
                if (qti == QueryTriggerInteraction.Ignore)
                    return false;
                if (qti == QueryTriggerInteraction.UseGlobal && !Physics.queriesHitTriggers)
                    return false;
            }
            return true;
        }

        internal static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float maxDistance, float radius, Vector3 inflate, int layerMask, QueryTriggerInteraction qti, bool includeStartOverlap)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-24f)
                return hits;
            foreach (Collider c in Live())
            {
                if (!Passes(c, layerMask, qti))
                    continue;
                if (PhysicsGeometry.RaycastCollider(c, origin, direction, maxDistance, radius, inflate, includeStartOverlap, out RaycastHit hit))
                    hits.Add(hit);
            }
            // Hits come back sorted nearest first here; Unity's RaycastAll does not promise any
            // order.
            hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
            return hits;
        }

        internal static bool CastClosest(Vector3 origin, Vector3 direction, float maxDistance, float radius, Vector3 inflate, int layerMask, QueryTriggerInteraction qti, out RaycastHit hitInfo)
        {
            List<RaycastHit> hits = CastAll(origin, direction, maxDistance, radius, inflate, layerMask, qti, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        internal static List<Collider> Overlap(OverlapShape shape, int layerMask, QueryTriggerInteraction qti)
        {
            var found = new List<Collider>();
            foreach (Collider c in Live())
            {
                if (!Passes(c, layerMask, qti))
                    continue;
                // Each collider is tested by its world bounding box, not its own shape, so a
                // sphere or mesh matches wherever its box does; Unity tests the collider's real
                // geometry.
                PhysicsGeometry.GetWorldBox(c, out Vector3 min, out Vector3 max);
                if (shape.Touches(min, max))
                    found.Add(c);
            }
            return found;
        }

        // A pair reports contacts only when one side moves: it has a Rigidbody or is a character (a KCC motor).
        static bool IsMover(Collider c)
        {
            return c.attachedRigidbody != null || c.GetComponentInParent<KinematicCharacterController.KinematicCharacterMotor>() != null;
        }

        static bool IsDynamic(Collider c)
        {
            Rigidbody rb = c.attachedRigidbody;
            return rb != null && !rb.isKinematic;
        }

        // One physics step: compare every pair of live colliders and send enter/stay/exit.
        internal static void Step()
        {
            Rescan();
            List<Collider> live = Live();
            int n = live.Count;
            var mins = new Vector3[n];
            var maxs = new Vector3[n];
            var movers = new bool[n];
            for (int i = 0; i < n; i++)
            {
                PhysicsGeometry.GetWorldBox(live[i], out mins[i], out maxs[i]);
                movers[i] = IsMover(live[i]);
            }
            s_NextContacts.Clear();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!movers[i] && !movers[j])
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !IsDynamic(a) && !IsDynamic(b))
                        continue;
                    if (a.gameObject == b.gameObject)
                        continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, rb))
                        continue;
                    // Contacts start when the two bounding boxes overlap, not when the collider
                    // shapes meet as in Unity, so rounded or rotated colliders can touch early.
                    if (!PhysicsGeometry.BoxesOverlap(mins[i], maxs[i], mins[j], maxs[j]))
                        continue;
                    if (s_IgnoredPairs.Count > 0 && IsIgnored(a, b))
                        continue;
                    if (s_IgnoredLayers.Count > 0 && LayersIgnored(a.gameObject.layer, b.gameObject.layer))
                        continue;
                    s_NextContacts[PairKey(a, b)] = new Contact { a = a, b = b, trigger = trigger };
                }
            }

            var sends = new List<(Contact c, string phase)>();
            foreach (var kv in s_NextContacts)
                sends.Add((kv.Value, s_Contacts.ContainsKey(kv.Key) ? "Stay" : "Enter"));
            foreach (var kv in s_Contacts)
            {
                if (s_NextContacts.ContainsKey(kv.Key))
                    continue;
                Contact c = kv.Value;
                // Destroyed or switched-off colliders leave without an exit message, as in Unity.
                if (c.a.IsLive && c.b.IsLive)
                    sends.Add((c, "Exit"));
            }
            var swap = s_Contacts;
            s_Contacts = s_NextContacts;
            s_NextContacts = swap;

            foreach (var (c, phase) in sends)
            {
                if (c.trigger)
                {
                    SendTrigger(c.a, c.b, "OnTrigger" + phase);
                    SendTrigger(c.b, c.a, "OnTrigger" + phase);
                }
                else
                {
                    SendCollision(c.a, c.b, "OnCollision" + phase);
                    SendCollision(c.b, c.a, "OnCollision" + phase);
                }
            }
        }

        static void SendTrigger(Collider self, Collider other, string message)
        {
            if (!self || !other || self.gameObject == null)
                return;
            GameObject go = self.gameObject;
            go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject != null)
                rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        static void SendCollision(Collider self, Collider other, string message)
        {
            if (!self || !other || self.gameObject == null)
                return;
            PhysicsGeometry.GetWorldBox(self, out Vector3 aMin, out Vector3 aMax);
            PhysicsGeometry.GetWorldBox(other, out Vector3 bMin, out Vector3 bMax);
            Vector3 lo = Vector3.Max(aMin, bMin), hi = Vector3.Min(aMax, bMax);
            PhysicsGeometry.Penetration(aMin, aMax, bMin, bMax, out Vector3 normal, out float depth);
            Rigidbody sr = self.attachedRigidbody, or = other.attachedRigidbody;
            Vector3 sv = sr != null ? sr.velocity : Vector3.zero;
            Vector3 ov = or != null ? or.velocity : Vector3.zero;
            // The Collision carries one contact point, the centre of the two boxes' overlap, with
            // a normal taken from box penetration; Unity reports points on the colliders' actual
            // surfaces.
            var collision = new Collision
            {
                m_Collider = other,
                m_RelativeVelocity = ov - sv,
                m_Contacts = new[]
                {
                    new ContactPoint { m_Point = (lo + hi) * 0.5f, m_Normal = normal, m_OtherCollider = other }
                }
            };
            GameObject go = self.gameObject;
            go.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
            if (sr != null && sr.gameObject != go && sr.gameObject != null)
                sr.gameObject.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
