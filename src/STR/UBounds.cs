/*
 * Axis-aligned box stored as float3 min and max corners, with center, extents and size derived
 * from them, value equality, and implicit conversion to and from UnityEngine.Bounds.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

namespace STR {
	[System.Serializable]
	public struct UBounds : IEquatable<UBounds> {
		public float3 min;
		public float3 max;

		public UBounds(in float3 min, in float3 max) {
			this.min = min;
			this.max = max;
		}

		public float3 center {
			readonly get => (min + max) * 0.5f;
			// Moving the center keeps the current extents, so the box translates without resizing.
			set {
				float3 ext = extents;
				min = value - ext;
				max = value + ext;
			}
		}

		public float3 extents {
			readonly get => (max - min) * 0.5f;
			set {
				float3 cen = center;
				min = cen - value;
				max = cen + value;
			}
		}

		public float3 size {
			readonly get => max - min;
			set {
				float3 cen = center;
				// Size is halved into extents around the current center: size (4, 2, 2) at center
				// zero gives min (-2, -1, -1).
				value *= 0.5f;
				min = cen - value;
				max = cen + value;
			}
		}

		public readonly float volume() {
			float3 s = size;
			return s.x * s.y * s.z;
		}

		public override readonly string ToString() => $"(min: ({min}); max: ({max}))";

		public static implicit operator Bounds(in UBounds b) => new Bounds{min = b.min, max = b.max};

		public static implicit operator UBounds(in Bounds b) => new UBounds{min = b.min, max = b.max};

		/// <summary>
		/// The initializer sets center on a default box first, putting min and max at that center,
		/// then size expands around it.
		/// </summary>
		public UBounds WithSize(float3 size1) => new UBounds{center = center, size = size1};

		#region IEquatable<UBounds> Members

		public bool Equals(UBounds other) {
			return min.Equals(other.min) && max.Equals(other.max);
		}

		public override bool Equals(object obj) {
			return obj is UBounds other && Equals(other);
		}

		public override int GetHashCode() {
			return System.HashCode.Combine(min, max);
		}

		#endregion
	}
}
