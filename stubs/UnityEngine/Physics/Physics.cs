// Stand-in for UnityEngine.Physics (Unity engine): rays, casts and overlaps answered from the world bounds of the live colliders; no solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;
        public static bool queriesHitBackfaces;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { PhysicsWorld.IgnorePair(collider1, collider2, ignore); }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return PhysicsWorld.LayersIgnored(layer1, layer2); }

        // ----- Raycast -----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // A ray that starts inside a collider's box misses it, as in Unity. The hit normal is
            // always a world axis (the entered face of the box), not the surface normal of a
            // sphere, capsule or mesh as in Unity.
            return PhysicsWorld.CastClosest(origin, direction, maxDistance, 0f, Vector3.zero, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.CastAll(origin, direction, maxDistance, 0f, Vector3.zero, layerMask, queryTriggerInteraction, false).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(PhysicsWorld.CastAll(origin, direction, maxDistance, 0f, Vector3.zero, layerMask, queryTriggerInteraction, false), results);
        }

        // ----- SphereCast -----

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Unity also has SphereCast and SphereCastAll, but this stub has only the NonAlloc
            // sphere casts.
            return Fill(PhysicsWorld.CastAll(origin, direction, maxDistance, radius, Vector3.zero, layerMask, queryTriggerInteraction, true), results);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCastNonAlloc(ray.origin, radius, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);
        }

        // ----- CapsuleCast (the capsule sweeps as its box) -----

        static void CapsuleShape(Vector3 point1, Vector3 point2, out Vector3 center, out Vector3 halfSegment)
        {
            center = (point1 + point2) * 0.5f;
            Vector3 h = (point2 - point1) * 0.5f;
            halfSegment = new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z));
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CapsuleCast(point1, point2, radius, direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            CapsuleShape(point1, point2, out Vector3 c, out Vector3 h);
            return PhysicsWorld.CastClosest(c, direction, maxDistance, radius, h, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            CapsuleShape(point1, point2, out Vector3 c, out Vector3 h);
            return PhysicsWorld.CastAll(c, direction, maxDistance, radius, h, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            CapsuleShape(point1, point2, out Vector3 c, out Vector3 h);
            return Fill(PhysicsWorld.CastAll(c, direction, maxDistance, radius, h, layerMask, queryTriggerInteraction, true), results);
        }

        // ----- Overlaps -----

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.Overlap(OverlapShape.Sphere(position, radius), layerMask, queryTriggerInteraction).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(PhysicsWorld.Overlap(OverlapShape.Sphere(position, radius), layerMask, queryTriggerInteraction), results);
        }

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(PhysicsWorld.Overlap(OverlapShape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction), results);
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.Overlap(OverlapShape.Capsule(start, end, radius), layerMask, queryTriggerInteraction).Count > 0;
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(PhysicsWorld.Overlap(OverlapShape.Box(center, halfExtents, Orientation(orientation)), layerMask, queryTriggerInteraction), results);
        }

        // ----- Penetration and closest point -----

        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (colliderA == null || colliderB == null)
                return false;
            PhysicsGeometry.GetWorldBox(colliderA, positionA, rotationA, out Vector3 aMin, out Vector3 aMax);
            PhysicsGeometry.GetWorldBox(colliderB, positionB, rotationB, out Vector3 bMin, out Vector3 bMax);
            // The direction is always a world axis (the shortest of the six face pushes between
            // the boxes), unlike Unity, which can give any direction from the real shapes. Boxes
            // that only touch give false.
            return PhysicsGeometry.Penetration(aMin, aMax, bMin, bMax, out direction, out distance);
        }

        public static Vector3 ClosestPoint(Vector3 point, Collider collider, Vector3 position, Quaternion rotation)
        {
            PhysicsGeometry.GetWorldBox(collider, position, rotation, out Vector3 min, out Vector3 max);
            return PhysicsGeometry.ClampToBox(point, min, max);
        }

        static Quaternion Orientation(Quaternion q)
        {
            // A default (all zero) quaternion stands for the identity, as Unity's default argument does.
            return q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f ? Quaternion.identity : q;
        }

        static int Fill<T>(List<T> found, T[] results)
        {
            if (results == null)
                return 0;
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++)
                results[i] = found[i];
            return n;
        }
    }
}
