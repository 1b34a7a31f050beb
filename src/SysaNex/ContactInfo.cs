/*
 * Holds a collider, point and normal in one shape, so that collision contacts, raycast hits and
 * hand-built values can be handled alike.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex {
    public struct ContactInfo {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public ContactInfo(in ContactPoint p) {
            // Uses otherCollider, the collider on the other side of the contact rather than the
            // one reporting it.
            collider = p.otherCollider;
            point = p.point;
            normal = p.normal;
        }
        public ContactInfo(in RaycastHit p) {
            collider = p.collider;
            point = p.point;
            normal = p.normal;
        }
        public ContactInfo(Collider collider, Vector3 point, Vector3 normal) {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
        }
    }
}
