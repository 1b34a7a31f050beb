/*
 * Evaluates, splits and bounds cubic Bezier curves held as four control points in Bezier.Spline.
 * Split uses repeated linear interpolation, and uc and the Vector3 SolveQuadraticCurve evaluate
 * the cubic Bernstein sum. ub finds a box from the endpoints plus the interior extremes on each
 * axis. Bounds and the float3 SolveQuadraticCurve forward to DirectCall classes that register an
 * entry with BurstCompiler in their static constructors and lazily cache a function pointer for ub
 * or uc.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using SysaNex.Utilities;
using STR;
using Unity.Burst;
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex.Utilities.Splines
{
	[BurstCompile]
	public static partial class Bezier
	{
		public static Bounds Bounds(in Bezier.Spline curve)
		{
			Bounds result;
			Bezier.Bounds_Burst(in curve, out result);
			return result;
		}

		/// <summary>
		/// BoundsDirectCall.Constructor finds this method by name, NonPublic flags and by-ref
		/// parameter types, so renaming it or changing its signature breaks that lookup.
		/// </summary>
		[BurstCompile]
		private static void Bounds_Burst(in Bezier.Spline spline, out Bounds outBounds)
		{
			Bezier.BoundsDirectCall.Invoke(in spline, out outBounds);
		}

		/// <summary>
		/// De Casteljau subdivision. Example with t = 0.5 and one axis 0, 0, 1, 1: the levels give
		/// 0, 0.5, 1, then 0.25, 0.75, then 0.5, so left is 0, 0, 0.25, 0.5 and right is 0.5, 0.75,
		/// 1, 1.
		/// </summary>
		public static void Split(Bezier.Spline curve, float t, out Bezier.Spline left, out Bezier.Spline right)
		{
			// Because t is clamped, t <= 0 gives a left half collapsed onto p0 and t >= 1 gives a
			// right half collapsed onto p3.
			t = math.clamp(t, 0f, 1f);
			float3 @float = math.lerp(curve.p0, curve.p1, t);
			float3 float2 = math.lerp(curve.p1, curve.p2, t);
			float3 float3 = math.lerp(curve.p2, curve.p3, t);
			float3 float4 = math.lerp(@float, float2, t);
			float3 float5 = math.lerp(float2, float3, t);
			float3 float6 = math.lerp(float4, float5, t);
			left = new Bezier.Spline(curve.p0, @float, float4, float6);
			right = new Bezier.Spline(float6, float5, float3, curve.p3);
		}

		/// <summary>
		/// Cubic Bernstein sum with t left unclamped; at t = 0.5 the weights are 0.125, 0.375,
		/// 0.375, 0.125.
		/// </summary>
		public static Vector3 SolveQuadraticCurve(in Vector3 p0, in Vector3 p1, in Vector3 p2, in Vector3 p3, float t)
		{
			float num = 1f - t;
			float d = num * num;
			Vector3 vector = d * num * p0;
			Vector3 vector2 = 3f * d * t * p1;
			Vector3 vector3 = 3f * num * (t * t) * p2;
			Vector3 vector4 = t * t * t * p3;
			return vector + vector2 + vector3 + vector4;
		}

		[BurstCompile(FloatMode = FloatMode.Fast, OptimizeFor = OptimizeFor.Performance)]
		public static void SolveQuadraticCurve(in float3 p0, in float3 p1, in float3 p2, in float3 p3, float t, out float3 result)
		{
			Bezier.SolveQuadraticCurveDirectCall.Invoke(in p0, in p1, in p2, in p3, t, out result);
		}

		/// <summary>
		/// Expands to the quadratic Bezier (1-t)^2 p0 + 2t(1-t) p1 + t^2 p2; at t = 0.5 that is
		/// 0.25 p0 + 0.5 p1 + 0.25 p2.
		/// </summary>
		public static Vector3 SolveCubicCurve(in Vector3 p0, in Vector3 p1, in Vector3 p2, float t)
		{
			return p1 + (1f - t) * (1f - t) * (p0 - p1) + t * t * (p2 - p1);
		}

		/// <summary>
		/// With B(t) = p0 + 3 linear t + 3 quadratic t^2 + cubic t^3, B'(t)/3 = cubic t^2 + 2
		/// quadratic t + linear. Its roots are the candidate interior extremes, and they are solved
		/// on all three axes at once.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[BurstCompile]
		public static void ub(in Bezier.Spline spline, out Bounds outBounds)
		{
			Vector3 p0 = spline.p0;
			Vector3 p1 = spline.p1;
			Vector3 p2 = spline.p2;
			Vector3 p3 = spline.p3;
			float3 min = math.min((float3)p0, (float3)p3);
			float3 max = math.max((float3)p0, (float3)p3);
			float3 linear = (float3)(-1f * p0 + 1f * p1);
			float3 quadratic = (float3)(1f * p0 - 2f * p1 + 1f * p2);
			float3 cubic = (float3)(-1f * p0 + 3f * p1 - 3f * p2 + 1f * p3);
			// At zero or below, B' has no sign change on that axis, so the axis keeps the endpoint
			// box. Example on y with 0, 1, 1, 0: linear = 1, quadratic = -1, cubic = 0 and
			// discriminant = 1, so t = 0.5 and y = 0.75, which raises max.y from 0.
			float3 discriminant = quadratic * quadratic - cubic * linear;
			if (math.any(discriminant > math.float3(0f)))
			{
				// abs keeps sqrt defined on lanes with a negative discriminant; those lanes are
				// discarded below.
				float3 root = math.sqrt(math.abs(discriminant));
				// When cubic is zero on an axis, the derivative is linear and its single root is
				// used instead. The result is only used for axes with a positive discriminant.
				float3 firstT = math.clamp(math.select((-quadratic - root) / cubic, -linear / (2f * quadratic), cubic == 0f), (float3)0f, (float3)1f);
				float3 firstInverse = 1f - firstT;
				float3 secondT = math.clamp(math.select((-quadratic + root) / cubic, -linear / (2f * quadratic), cubic == 0f), (float3)0f, (float3)1f);
				float3 secondInverse = 1f - secondT;
				// A root clamped from outside [0,1] lands on p0 or p3, which are already in the
				// box.
				float3 firstPoint = firstInverse * firstInverse * firstInverse * (float3)p0 + 3f * firstInverse * firstInverse * firstT * (float3)p1 + 3f * firstInverse * firstT * firstT * (float3)p2 + firstT * firstT * firstT * (float3)p3;
				float3 secondPoint = secondInverse * secondInverse * secondInverse * (float3)p0 + 3f * secondInverse * secondInverse * secondT * (float3)p1 + 3f * secondInverse * secondT * secondT * (float3)p2 + secondT * secondT * secondT * (float3)p3;
				// The branch above runs if any axis qualifies, so each axis must still check its
				// own discriminant.
				if (discriminant.x > 0f)
				{
					min.x = math.min(min.x, math.min(firstPoint.x, secondPoint.x));
					max.x = math.max(max.x, math.max(firstPoint.x, secondPoint.x));
				}
				if (discriminant.y > 0f)
				{
					min.y = math.min(min.y, math.min(firstPoint.y, secondPoint.y));
					max.y = math.max(max.y, math.max(firstPoint.y, secondPoint.y));
				}
				if (discriminant.z > 0f)
				{
					min.z = math.min(min.z, math.min(firstPoint.z, secondPoint.z));
					max.z = math.max(max.z, math.max(firstPoint.z, secondPoint.z));
				}
			}
			UBounds ubounds = new UBounds(in min, in max);
			outBounds = (Bounds)ubounds;
		}

		/// <summary>
		/// SolveQuadraticCurveDirectCall resolves its function pointer for this method; it uses the
		/// same weights as the Vector3 SolveQuadraticCurve.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[BurstCompile(FloatMode = FloatMode.Fast, OptimizeFor = OptimizeFor.Performance)]
		public static void uc(in float3 p0, in float3 p1, in float3 p2, in float3 p3, float t, out float3 result)
		{
			float num = 1f - t;
			float num2 = num * num;
			float3 @float = num2 * num * p0;
			float3 float2 = 3f * num2 * t * p1;
			float3 float3 = 3f * num * (t * t) * p2;
			float3 float4 = t * t * t * p3;
			result = @float + float2 + float3 + float4;
		}

		public struct Spline
		{
			public Spline(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
			{
				this.p0 = p0;
				this.p1 = p1;
				this.p2 = p2;
				this.p3 = p3;
			}

			/// <summary>
			/// Places the inner control points one third of each tangent inside the ends, which
			/// inverts the Hermite conversion. Example: p0 = 0 and t0 = 3 give p1 = 1.
			/// </summary>
			public static explicit operator Bezier.Spline(Hermite.Spline hermite)
			{
				Bezier.Spline result;
				result.p0 = hermite.p0;
				result.p3 = hermite.p1;
				result.p1 = hermite.p0 + hermite.t0 / 3f;
				result.p2 = hermite.p1 - hermite.t1 / 3f;
				return result;
			}

			public Vector3 p0;

			public Vector3 p1;

			public Vector3 p2;

			public Vector3 p3;
		}

		public delegate void BoundsFunction(in Bezier.Spline spline, out Bounds outBounds);

		internal static partial class BoundsDirectCall
		{
			/// <summary>
			/// BurstDiscard drops this body under Burst, which leaves GetFunctionPointer's zero. In
			/// managed code the pointer for ub is resolved once from DeferredCompilation and cached
			/// in Pointer.
			/// </summary>
			[BurstDiscard]
			private static unsafe void GetFunctionPointerDiscard(ref IntPtr pointer)
			{
				if (Bezier.BoundsDirectCall.Pointer == (IntPtr)0)
				{
					Bezier.BoundsDirectCall.Pointer = (IntPtr)BurstCompiler.GetILPPMethodFunctionPointer2(Bezier.BoundsDirectCall.DeferredCompilation, typeof(Bezier).GetMethod("ub", new Type[]
					{
						typeof(Bezier.Spline).MakeByRefType(),
						typeof(Bounds).MakeByRefType()
					}).MethodHandle, typeof(Bezier.BoundsFunction).TypeHandle);
				}
				pointer = Bezier.BoundsDirectCall.Pointer;
			}

			private static IntPtr GetFunctionPointer()
			{
				IntPtr result = (IntPtr)0;
				Bezier.BoundsDirectCall.GetFunctionPointerDiscard(ref result);
				return result;
			}

			public static void Constructor()
			{
				Bezier.BoundsDirectCall.DeferredCompilation = BurstCompiler.CompileILPPMethod2(typeof(Bezier).GetMethod("Bounds_Burst", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[]
				{
					typeof(Bezier.Spline).MakeByRefType(),
					typeof(Bounds).MakeByRefType()
				}, null).MethodHandle);
			}

			/// <summary>
			/// Empty; calling it runs the static constructor, and so Constructor, if it has not run
			/// yet.
			/// </summary>
			public static void Initialize()
			{
			}

			static BoundsDirectCall()
			{
				Bezier.BoundsDirectCall.Constructor();
			}

			private static IntPtr Pointer;

			private static IntPtr DeferredCompilation;
		}

		public delegate void SolveQuadraticCurveFunction(in float3 p0, in float3 p1, in float3 p2, in float3 p3, float t, out float3 result);

		internal static partial class SolveQuadraticCurveDirectCall
		{
			[BurstDiscard]
			private static unsafe void GetFunctionPointerDiscard(ref IntPtr pointer)
			{
				if (Bezier.SolveQuadraticCurveDirectCall.Pointer == (IntPtr)0)
				{
					Bezier.SolveQuadraticCurveDirectCall.Pointer = (IntPtr)BurstCompiler.GetILPPMethodFunctionPointer2(Bezier.SolveQuadraticCurveDirectCall.DeferredCompilation, typeof(Bezier).GetMethod("uc", new Type[]
					{
						typeof(float3).MakeByRefType(),
						typeof(float3).MakeByRefType(),
						typeof(float3).MakeByRefType(),
						typeof(float3).MakeByRefType(),
						typeof(float),
						typeof(float3).MakeByRefType()
					}).MethodHandle, typeof(Bezier.SolveQuadraticCurveFunction).TypeHandle);
				}
				pointer = Bezier.SolveQuadraticCurveDirectCall.Pointer;
			}

			private static IntPtr GetFunctionPointer()
			{
				IntPtr result = (IntPtr)0;
				Bezier.SolveQuadraticCurveDirectCall.GetFunctionPointerDiscard(ref result);
				return result;
			}

			/// <summary>
			/// These by-ref float3 types select the float3 SolveQuadraticCurve overload rather than
			/// the Vector3 one.
			/// </summary>
			public static void Constructor()
			{
				Bezier.SolveQuadraticCurveDirectCall.DeferredCompilation = BurstCompiler.CompileILPPMethod2(typeof(Bezier).GetMethod("SolveQuadraticCurve", new Type[]
				{
					typeof(float3).MakeByRefType(),
					typeof(float3).MakeByRefType(),
					typeof(float3).MakeByRefType(),
					typeof(float3).MakeByRefType(),
					typeof(float),
					typeof(float3).MakeByRefType()
				}).MethodHandle);
			}

			public static void Initialize()
			{
			}

			static SolveQuadraticCurveDirectCall()
			{
				Bezier.SolveQuadraticCurveDirectCall.Constructor();
			}

			private static IntPtr Pointer;

			private static IntPtr DeferredCompilation;
		}
	}
}
