// Stand-in for KinematicCharacterController.KinematicCharacterMotor (Kinematic Character Controller, the game's
// modified copy: SetPosition(pos, force:), SetCapsuleHeight, Collider, a public CharacterGroundSweep, a public Awake
// and a controller that is a SysaNex.ICharacterController). SysaNex.ICharacterController is a type of the game's own
// assembly, which this assembly cannot name, so CharacterController is typed object and its members (those the
// interface declares: UpdateVelocity, IsColliderValidForCollisions, OnGroundHit, ...) are called through the
// interface by reflection. Where it lives: ArcadeQuest.cs names it
// `KinematicCharacterController.KinematicCharacterMotor`, while SysaNex/CoreAI/AIMotion.cs, NavigationAgent.cs,
// IMotorCollisionListener.cs and RigidbodyProjectionHit.cs name it bare with no KCC using, and PlayerController.cs
// imports both SysaNex and KinematicCharacterController. So the motor is this class in namespace
// KinematicCharacterController plus an empty subclass of the same name in the global namespace (see the end of the
// file): the global namespace is searched before any using, so every bare name binds to the subclass without
// ambiguity, and GetComponent of the base finds it. Add the global KinematicCharacterMotor to objects.
//
// Each fixed step: ground probe (a downward ray; until a collider is found below, a floor at the height where the
// character last stood or was placed), the controller's UpdateVelocity, a move by velocity * dt, and no sinking
// below the ground (standing CollisionOffset above it, as KCC does). No wall collisions (no solver).
using System;
using System.Reflection;
using UnityEngine;

namespace KinematicCharacterController
{
    [RequireComponent(typeof(CapsuleCollider))]
    public class KinematicCharacterMotor : MonoBehaviour
    {
        [SerializeField] CapsuleCollider m_Capsule;
        public float CapsuleRadius = 0.5f;
        public float CapsuleHeight = 2f;
        public float CapsuleYOffset = 1f;

        public float GroundDetectionExtraDistance;
        public float MaxStableSlopeAngle = 60f;
        public LayerMask StableGroundLayers = -1;
        public LayerMask CollidableLayers = -1;
        public float MaxStepHeight = 0.5f;
        public bool DiscreteCollisionEvents;
        public float MaxVelocityForLedgeSnap;

        [NonSerialized] object m_Controller;
        [NonSerialized] ControllerCalls m_Calls;
        [System.NonSerialized] public CharacterTransientGroundingReport GroundingStatus;
        [System.NonSerialized] public CharacterTransientGroundingReport LastGroundingStatus;
        [System.NonSerialized] public Vector3 BaseVelocity;
        [System.NonSerialized] public bool LastMovementIterationFoundAnyGround;
        [System.NonSerialized] public Rigidbody AttachedRigidbody;
        [System.NonSerialized] public Vector3 AttachedRigidbodyVelocity;

        [NonSerialized] float m_MustUngroundTime;
        [NonSerialized] bool m_MustUnground;
        [NonSerialized] float m_FloorY;
        [NonSerialized] bool m_Initialized;
        [NonSerialized] bool m_SawGround;

        const float GroundingThreshold = 0.02f;
        const float SnapDistance = 0.5f;
        // As KCC's, the gap kept between the capsule and the surfaces it stands on.
        public const float CollisionOffset = 0.01f;

        public CapsuleCollider Capsule
        {
            get
            {
                // Added when missing, as RequireComponent would have.
                if (m_Capsule == null)
                    m_Capsule = GetComponent<CapsuleCollider>();
                if (m_Capsule == null && gameObject != null)
                    m_Capsule = gameObject.AddComponent<CapsuleCollider>();
                return m_Capsule;
            }
        }

        public CapsuleCollider Collider { get { return Capsule; } }

        // A SysaNex.ICharacterController (see the top of the file).
        public object CharacterController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_Calls = value != null ? ControllerCalls.For(value.GetType()) : null;
            }
        }

        public Vector3 Velocity { get { return BaseVelocity + AttachedRigidbodyVelocity; } }
        public bool MustUnground() { return m_MustUnground || m_MustUngroundTime > 0f; }

        public void Awake()
        {
            CapsuleCollider capsule = Capsule;
            if (capsule != null)
            {
                CapsuleRadius = capsule.radius;
                CapsuleHeight = capsule.height;
                CapsuleYOffset = capsule.center.y;
            }
            m_FloorY = transform.position.y;
            m_Initialized = true;
        }

        // ----- placement -----

        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
            m_FloorY = position.y;
            m_SawGround = false;
        }

        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true)
        {
            transform.rotation = rotation;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            SetPosition(position, bypassInterpolation);
            SetRotation(rotation, bypassInterpolation);
        }

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            CapsuleRadius = radius;
            CapsuleHeight = Mathf.Max(height, radius * 2f);
            CapsuleYOffset = yOffset;
            CapsuleCollider capsule = Capsule;
            if (capsule != null)
            {
                capsule.radius = CapsuleRadius;
                capsule.height = CapsuleHeight;
                capsule.center = new Vector3(capsule.center.x, CapsuleYOffset, capsule.center.z);
            }
        }

        // The modified KCC's form: keeps the radius and the feet where they are.
        public void SetCapsuleHeight(float height)
        {
            SetCapsuleDimensions(CapsuleRadius, height, height * 0.5f);
        }

        public void ForceUnground(float time = 0.1f)
        {
            m_MustUnground = true;
            m_MustUngroundTime = time;
        }

        // ----- queries -----

        bool IsOwn(Collider c)
        {
            return c.transform == transform || c.transform.IsChildOf(transform);
        }

        bool IsValid(Collider c)
        {
            if (c == null || IsOwn(c))
                return false;
            return m_Calls == null || m_Calls.IsColliderValid(m_Controller, c);
        }

        // Sweeps the capsule (standing at `position`) along `direction`; the closest valid hit.
        public bool CharacterGroundSweep(Vector3 position, Vector3 direction, float distance, out RaycastHit closestHit)
        {
            closestHit = default;
            float r = CapsuleRadius;
            Vector3 bottom = position + Vector3.up * r;
            Vector3 top = position + Vector3.up * Mathf.Max(r, CapsuleHeight - r);
            RaycastHit[] hits = Physics.CapsuleCastAll(bottom, top, r, direction, distance, CollidableLayers, QueryTriggerInteraction.Ignore);
            foreach (RaycastHit h in hits)
            {
                if (h.distance <= 0f || !IsValid(h.collider))
                    continue;
                closestHit = h;
                return true;
            }
            return false;
        }

        // The ground under a point: the first valid collider below (any distance), else the stand-in floor.
        bool FindGround(Vector3 position, out float groundY, out Vector3 normal, out Collider collider, out Vector3 point)
        {
            float lift = Mathf.Max(MaxStepHeight, CapsuleRadius);
            Vector3 origin = position + Vector3.up * lift;
            RaycastHit[] hits = Physics.RaycastAll(origin, Vector3.down, float.PositiveInfinity, CollidableLayers, QueryTriggerInteraction.Ignore);
            foreach (RaycastHit h in hits)
            {
                // Once a real ground was seen, no stand-in floor: the character falls off its edge or through it (noclip).
                m_SawGround |= h.collider != null && !IsOwn(h.collider);
                if (!IsValid(h.collider))
                    continue;
                groundY = h.point.y;
                normal = h.normal;
                collider = h.collider;
                point = h.point;
                return true;
            }
            groundY = m_SawGround ? float.NegativeInfinity : m_FloorY;
            normal = Vector3.up;
            collider = null;
            point = new Vector3(position.x, m_FloorY, position.z);
            return false;
        }

        // ----- simulation -----

        void FixedUpdate()
        {
            Simulate(Time.fixedDeltaTime);
        }

        void Simulate(float deltaTime)
        {
            if (deltaTime <= 0f)
                return;
            if (!m_Initialized)
                Awake();
            m_Calls?.BeforeCharacterUpdate(m_Controller, deltaTime);
            Vector3 pos = transform.position;
            LastGroundingStatus.CopyFrom(GroundingStatus);
            GroundingStatus = default;
            GroundingStatus.GroundNormal = Vector3.up;

            if (m_MustUngroundTime > 0f)
                m_MustUngroundTime -= deltaTime;
            bool unground = m_MustUnground || m_MustUngroundTime > 0f;
            m_MustUnground = false;

            if (!unground)
            {
                bool real = FindGround(pos, out float groundY, out Vector3 normal, out Collider col, out Vector3 point);
                float reach = LastGroundingStatus.IsStableOnGround ? SnapDistance + GroundDetectionExtraDistance : GroundingThreshold;
                float lift = Mathf.Max(MaxStepHeight, CapsuleRadius);
                if (groundY >= pos.y - reach && groundY <= pos.y + lift)
                    Ground(ref pos, groundY, normal, col, point, real);
            }

            LastMovementIterationFoundAnyGround = GroundingStatus.FoundAnyGround;
            m_Calls?.PostGroundingUpdate(m_Controller, deltaTime);
            Quaternion rot = transform.rotation;
            if (m_Calls != null)
            {
                m_Calls.UpdateRotation(m_Controller, ref rot, deltaTime);
                m_Calls.UpdateVelocity(m_Controller, ref BaseVelocity, deltaTime);
            }

            pos += BaseVelocity * deltaTime;

            // Never below the ground under the new position.
            bool real2 = FindGround(pos, out float newGroundY, out Vector3 n2, out Collider c2, out Vector3 p2);
            if (pos.y < newGroundY)
            {
                pos.y = newGroundY + CollisionOffset;
                if (BaseVelocity.y < 0f)
                    BaseVelocity.y = 0f;
                if (!GroundingStatus.FoundAnyGround)
                    Ground(ref pos, newGroundY, n2, c2, p2, real2);
            }

            transform.SetPositionAndRotation(pos, rot);
            m_Calls?.AfterCharacterUpdate(m_Controller, deltaTime);
        }

        void Ground(ref Vector3 pos, float groundY, Vector3 normal, Collider col, Vector3 point, bool real)
        {
            bool stable = Vector3.Angle(normal, Vector3.up) <= MaxStableSlopeAngle
                && (col == null || (StableGroundLayers & (1 << col.gameObject.layer)) != 0);
            GroundingStatus.FoundAnyGround = true;
            GroundingStatus.IsStableOnGround = stable;
            GroundingStatus.GroundNormal = normal;
            if (stable)
            {
                pos.y = groundY + CollisionOffset;
                if (real)
                    m_FloorY = groundY;
            }
            if (col != null && m_Calls != null)
                m_Calls.OnGroundHit(m_Controller, col, normal, point, stable);
        }
    }
}

namespace KinematicCharacterController
{
    // Calls into the game's SysaNex.ICharacterController through the interface (default bodies included).
    internal sealed class ControllerCalls
    {
        MethodInfo m_UpdateVelocity;
        MethodInfo m_UpdateRotation;
        MethodInfo m_IsColliderValid;
        MethodInfo m_OnGroundHit;
        MethodInfo m_Before;
        MethodInfo m_PostGrounding;
        MethodInfo m_After;

        internal static ControllerCalls For(Type type)
        {
            Type iface = Array.Find(type.GetInterfaces(), i => i.FullName == "SysaNex.ICharacterController");
            if (iface == null)
                return null;
            return new ControllerCalls
            {
                m_UpdateVelocity = iface.GetMethod("UpdateVelocity"),
                m_UpdateRotation = iface.GetMethod("UpdateRotation"),
                m_IsColliderValid = iface.GetMethod("IsColliderValidForCollisions"),
                m_OnGroundHit = iface.GetMethod("OnGroundHit"),
                m_Before = iface.GetMethod("BeforeCharacterUpdate"),
                m_PostGrounding = iface.GetMethod("PostGroundingUpdate"),
                m_After = iface.GetMethod("AfterCharacterUpdate")
            };
        }

        // The phases that ICharacterController declares today are called; the others (stock KCC has them) only if added.
        internal void BeforeCharacterUpdate(object target, float deltaTime) { if (m_Before != null) Call(m_Before, target, new object[] { deltaTime }); }
        internal void PostGroundingUpdate(object target, float deltaTime) { if (m_PostGrounding != null) Call(m_PostGrounding, target, new object[] { deltaTime }); }
        internal void AfterCharacterUpdate(object target, float deltaTime) { if (m_After != null) Call(m_After, target, new object[] { deltaTime }); }

        internal void UpdateRotation(object target, ref Quaternion rotation, float deltaTime) { rotation = CallRef(m_UpdateRotation, target, rotation, deltaTime); }
        internal void UpdateVelocity(object target, ref Vector3 velocity, float deltaTime) { velocity = CallRef(m_UpdateVelocity, target, velocity, deltaTime); }

        // UpdateRotation/UpdateVelocity(ref value, deltaTime): the value as the controller left it (unchanged without the method).
        static T CallRef<T>(MethodInfo m, object target, T value, float deltaTime)
        {
            if (m == null)
                return value;
            var args = new object[] { value, deltaTime };
            Call(m, target, args);
            return (T)args[0];
        }

        static object Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal bool IsColliderValid(object target, Collider c)
        {
            if (m_IsColliderValid == null)
                return true;
            return Call(m_IsColliderValid, target, new object[] { c }) is bool b ? b : true;
        }

        internal void OnGroundHit(object target, Collider c, Vector3 normal, Vector3 point, bool stable)
        {
            if (m_OnGroundHit == null)
                return;
            ParameterInfo[] ps = m_OnGroundHit.GetParameters();
            if (ps.Length != 4)
                return;
            Type reportType = ps[3].ParameterType.GetElementType() ?? ps[3].ParameterType;
            object report = Activator.CreateInstance(reportType);
            reportType.GetField("IsStable")?.SetValue(report, stable);
            Call(m_OnGroundHit, target, new object[] { c, normal, point, report });
        }
    }
}

// The name that the game's bare uses bind to (see the top of the file).
public class KinematicCharacterMotor : KinematicCharacterController.KinematicCharacterMotor
{
    // The modified KCC's SetPosition(pos, force:) as the game calls it through this name.
    public new void SetPosition(Vector3 position, bool force = true)
    {
        base.SetPosition(position, force);
    }
}
