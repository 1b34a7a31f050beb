/*
 * Evaluates cubic Hermite segments (start point, start tangent, end point, end tangent) and their
 * derivative, splits and bounds them, measures their length, and finds the point nearest a target.
 * Split and Bounds convert to Bezier.Spline and reuse Bezier.Split and Bezier.Bounds. Length comes
 * from 8-point Gauss-Legendre quadrature of the derivative's magnitude. The closest point comes
 * from three seeded, damped projection searches. The public Split, Bounds, CalculateSegmentLength
 * and FindClosestPointOnSegment forward to nested DirectCall classes that cache function pointers
 * for tx, ty, tz and ua.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using AOT;
using SysaNex.Utilities;
using STR;
using Unity.Burst;
using Unity.Burst.CompilerServices;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Assertions;

namespace SysaNex.Utilities.Splines
{
	[BurstCompile]
	public static partial class Hermite
	{
		[BurstCompile]
		public static void Split(in Hermite.Spline curve, float t, out Hermite.Spline left, out Hermite.Spline right)
		{
			Hermite.SplitDirectCall.Invoke(in curve, t, out left, out right);
		}

		/// <summary>
		/// BoundsDirectCall registers the private two-parameter overload below and resolves its
		/// pointer for ty.
		/// </summary>
		public static Bounds Bounds(in Hermite.Spline curve)
		{
			Bounds result;
			Hermite.Bounds(in curve, out result);
			return result;
		}

		[BurstCompile]
		private static void Bounds(in Hermite.Spline curve, out Bounds result)
		{
			Hermite.BoundsDirectCall.Invoke(in curve, out result);
		}

		/// <summary>
		/// Hermite basis: h00 = 2t^3 - 3t^2 + 1, h01 = -2t^3 + 3t^2, h10 = t^3 - 2t^2 + t, h11 =
		/// t^3 - t^2. The arguments go point, point, tangent, tangent, unlike the Spline
		/// constructor. At t = 0.5 the weights are 0.5, 0.5, 0.125, -0.125, so a segment from 0 to
		/// 1 with equal tangents has its midpoint at 0.5.
		/// </summary>
		public static Vector3 SolveCubic(Vector3 p0, Vector3 p1, Vector3 t0, Vector3 t1, float t)
		{
			float num = t * t;
			float num2 = num * t;
			float d = 2f * num2 - 3f * num + 1f;
			float d2 = -2f * num2 + 3f * num;
			float d3 = num2 - 2f * num + t;
			float d4 = num2 - num;
			return d * p0 + d2 * p1 + d3 * t0 + d4 * t1;
		}

		/// <summary>
		/// Derivative of that basis. At t = 0 only the startTangent weight is 1 and at t = 1 only
		/// the endTangent weight is 1, so the ends return the tangents unchanged.
		/// </summary>
		public static Vector3 SolveCubicDerivative(in Vector3 start, in Vector3 end, in Vector3 startTangent, in Vector3 endTangent, float t)
		{
			float num = t * t;
			float d = 6f * num - 6f * t;
			float d2 = -6f * num + 6f * t;
			float d3 = 3f * num - 4f * t + 1f;
			float d4 = 3f * num - 2f * t;
			return d * start + d2 * end + d3 * startTangent + d4 * endTangent;
		}

		[BurstCompile(FloatMode = FloatMode.Fast, OptimizeFor = OptimizeFor.Performance)]
		[MonoPInvokeCallback(typeof(Hermite.CalculateSegmentLengthDelegate))]
		public static float CalculateSegmentLength(in Vector3 start, in Vector3 end, in Vector3 startTangent, in Vector3 endTangent)
		{
			return Hermite.SegmentLengthDirectCall.Invoke(in start, in end, in startTangent, in endTangent);
		}

		[SkipLocalsInit]
		[BurstCompile(FloatMode = FloatMode.Default, OptimizeFor = OptimizeFor.Performance)]
		[MonoPInvokeCallback(typeof(Hermite.FindClosestPointOnSegmentDelegate))]
		public static float FindClosestPointOnSegment(in float3 start, in float3 end, in float3 startTangent, in float3 endTangent, in float3 targetPoint, out float4 outPosition, out float3 outDerivative)
		{
			return Hermite.ClosestPointDirectCall.Invoke(in start, in end, in startTangent, in endTangent, in targetPoint, out outPosition, out outDerivative);
		}

		private static readonly ValueTuple<float, float>[] GaussLengendreCoefficients = new ValueTuple<float, float>[]
		{
			new ValueTuple<float, float>(0f, 0.5688889f),
			new ValueTuple<float, float>(-0.5384693f, 0.47862867f),
			new ValueTuple<float, float>(0.5384693f, 0.47862867f),
			new ValueTuple<float, float>(-0.90617985f, 0.23692688f),
			new ValueTuple<float, float>(0.90617985f, 0.23692688f)
		};

		/// <summary>
		/// Pairs of (node on [-1, 1], weight) for tz. The nodes come in plus and minus pairs, and
		/// the weights sum to 2, the length of [-1, 1].
		/// </summary>
		private static readonly ValueTuple<float, float>[] GaussLengendreCoefficients2 = new ValueTuple<float, float>[]
		{
			new ValueTuple<float, float>(-0.18343464f, 0.36268377f),
			new ValueTuple<float, float>(0.18343464f, 0.36268377f),
			new ValueTuple<float, float>(-0.5255324f, 0.31370664f),
			new ValueTuple<float, float>(0.5255324f, 0.31370664f),
			new ValueTuple<float, float>(-0.7966665f, 0.22238104f),
			new ValueTuple<float, float>(0.7966665f, 0.22238104f),
			new ValueTuple<float, float>(-0.96028984f, 0.101228535f),
			new ValueTuple<float, float>(0.96028984f, 0.101228535f)
		};

		/// <summary>
		/// Horner form of c0 + c1 t + c2 t^2, the derivative when filled as in tz.
		/// </summary>
		private static Vector3 EvaluateTangent(float t, ref Hermite.TangentCoefficients coefficients)
		{
			return coefficients.c0 + t * (coefficients.c1 + t * coefficients.c2);
		}

		/// <summary>
		/// Horner form of h0 t^3 + h1 t^2 + h2 t + h3.
		/// </summary>
		private static float3 EvaluatePosition(float t, ref Hermite.Coefficients coefficients)
		{
			return t * (t * (coefficients.h0 * t + coefficients.h1) + coefficients.h2) + coefficients.h3;
		}

		private static float3 EvaluateDerivative(float t, ref Hermite.Coefficients coefficients)
		{
			return coefficients.c0 + t * (coefficients.c1 + t * coefficients.c2);
		}

		/// <summary>
		/// Splits by converting to Bezier form, calling Bezier.Split (which clamps t) and
		/// converting both halves back. Each half's tangents are scaled to its own parameter range:
		/// the left start tangent becomes t times the original and the right end tangent (1 - t)
		/// times it, so at t = 0.5 both are halved.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[BurstCompile]
		public static void tx(in Hermite.Spline curve, float t, out Hermite.Spline left, out Hermite.Spline right)
		{
			Bezier.Spline bezierLeft;
			Bezier.Spline bezierRight;
			Bezier.Split((Bezier.Spline)curve, t, out bezierLeft, out bezierRight);
			left = (Hermite.Spline)bezierLeft;
			right = (Hermite.Spline)bezierRight;
		}

		/// <summary>
		/// The Bezier conversion describes the same curve, so its box is the Hermite segment's box.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[BurstCompile]
		public static void ty(in Hermite.Spline curve, out Bounds result)
		{
			Bezier.Spline bezier = (Bezier.Spline)curve;
			result = Bezier.Bounds(in bezier);
		}

		/// <summary>
		/// Arc length over t in [0, 1]. Each node x is mapped to t = 0.5(1 + x), the speed there is
		/// weighted, and the sum is halved for the change of interval. Example: start 0, end
		/// (1,0,0) and both tangents (1,0,0) give c1 = c2 = 0 and a constant speed of 1, so the
		/// weighted sum is 2 and the length is 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[BurstCompile(FloatMode = FloatMode.Fast, OptimizeFor = OptimizeFor.Performance)]
		[MonoPInvokeCallback(typeof(Hermite.CalculateSegmentLengthDelegate))]
		public static float tz(in Vector3 start, in Vector3 end, in Vector3 startTangent, in Vector3 endTangent)
		{
			Hermite.TangentCoefficients coefficients;
			coefficients.c0 = startTangent;
			// c1 and c2 are the t and t^2 coefficients of SolveCubicDerivative's sum; c0 is the
			// constant.
			coefficients.c1 = 6f * (end - start) - 4f * startTangent - 2f * endTangent;
			coefficients.c2 = 6f * (start - end) + 3f * (startTangent + endTangent);
			float length = 0f;
			ValueTuple<float, float>[] weights = Hermite.GaussLengendreCoefficients2;
			for (int i = 0; i < weights.Length; i++)
			{
				float x = 0.5f * (1f + weights[i].Item1);
				length += Hermite.EvaluateTangent(x, ref coefficients).magnitude * weights[i].Item2;
			}
			return length * 0.5f;
		}

		/// <summary>
		/// Returns the parameter in [0, 1] of the point nearest targetPoint. Three seeds are each
		/// refined for three steps, and the seed that ends closest wins. outPosition holds that
		/// point in xyz and its squared distance in w; outDerivative holds the derivative there.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[BurstCompile(FloatMode = FloatMode.Default, OptimizeFor = OptimizeFor.Performance)]
		[MonoPInvokeCallback(typeof(Hermite.FindClosestPointOnSegmentDelegate))]
		[SkipLocalsInit]
		public static float ua(in float3 start, in float3 end, in float3 startTangent, in float3 endTangent, in float3 targetPoint, out float4 outPosition, out float3 outDerivative)
		{
			Hint.Assume(math.all(start != float.NaN));
			Hint.Assume(math.all(end != float.NaN));
			Hint.Assume(math.all(startTangent != float.NaN));
			Hint.Assume(math.all(endTangent != float.NaN));
			Hermite.Coefficients coefficients;
			// Power-form position coefficients: at t = 0 only h3 = start remains, and at t = 1 all
			// four sum to end. c0..c2 are the derivative coefficients, as in tz.
			coefficients.h0 = 2f * (start - end) + startTangent + endTangent;
			coefficients.h1 = 3f * (end - start) - 2f * startTangent - endTangent;
			coefficients.h2 = startTangent;
			coefficients.h3 = start;
			coefficients.c0 = startTangent;
			coefficients.c1 = 6f * (end - start) - 4f * startTangent - 2f * endTangent;
			coefficients.c2 = 6f * (start - end) + 3f * (startTangent + endTangent);
			// Seeds at both ends and the middle, so a search that settles in one local minimum of
			// distance can be beaten by another seed.
			float3 parameters = new float3(0f, 0.5f, 1f);
			float3x3 positions = new float3x3(start, Hermite.EvaluatePosition(parameters[1], ref coefficients), end);
			float3x3 derivatives = default(float3x3);
			// The fourth lane stays at +infinity, so it never wins the minimum.
			float4 distances = float.PositiveInfinity;
			float4 minDistance;
			int index;
			for (int i = 0; i < 3; i++)
			{
				ref float3 position = ref positions[i];
				ref float3 derivative = ref derivatives[i];
				float lastStep = 1f;
				for (int iteration = 0; iteration < 3; iteration++)
				{
					derivative = Hermite.EvaluateDerivative(parameters[i], ref coefficients);
					float3 offset = targetPoint - position;
					// Gauss-Newton step: the offset to the target is projected on the derivative
					// and divided by its squared length, which moves t toward where the offset is
					// perpendicular to the curve.
					float step = math.dot(derivative, offset) / math.dot(derivative, derivative);
					// Each step is capped at half the previous step's size, starting from 0.5, so
					// a seed moves at most 0.875 in t. Example: a raw first step of 0.8 from t = 0
					// is cut to 0.5, and the next step is capped at 0.25.
					step = math.clamp(step, -lastStep * 0.5f, lastStep * 0.5f);
					parameters[i] = math.clamp(parameters[i] + step, 0f, 1f);
					// Takes the step before the parameter clamp, so a step that pushes past 0 or 1
					// still sets the next cap.
					lastStep = math.abs(step);
					position = Hermite.EvaluatePosition(parameters[i], ref coefficients);
				}
				// Recomputed because the loop's last derivative was taken before the final
				// parameter update.
				derivative = Hermite.EvaluateDerivative(parameters[i], ref coefficients);
				distances[i] = math.distancesq(position, targetPoint);
			}
			minDistance = new float4(math.cmin(distances));
			// The lowest lane equal to the minimum wins, so ties go to the earlier seed. If no
			// lane matches, as with NaN distances, bitmask is 0 and tzcnt returns 32, which min
			// clamps to 2.
			index = math.tzcnt(math.bitmask(distances == minDistance));
			index = math.min(2, index);
			Hint.Assume(index < 4);
			Hint.Assume(index >= 0);
			outPosition = new float4(positions[index], distances[index]);
			outDerivative = derivatives[index];
			return parameters[index];
		}

		[StructLayout(LayoutKind.Auto)]
		private struct TangentCoefficients
		{
			public Vector3 c0;

			public Vector3 c1;

			public Vector3 c2;
		}

		/// <summary>
		/// h0..h3 run from the t^3 term down to the constant and c0..c2 from the constant up to
		/// t^2; ua fills them once and EvaluatePosition and EvaluateDerivative read them.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct Coefficients
		{
			public float3 h0;

			public float3 h1;

			public float3 h2;

			public float3 h3;

			public float3 c0;

			public float3 c1;

			public float3 c2;
		}

		/// <summary>
		/// p0 and p1 are the start and end points and t0 and t1 their tangents; the constructor
		/// takes them in the order p0, t0, p1, t1.
		/// </summary>
		public struct Spline
		{
			public Spline(Vector3 p0, Vector3 t0, Vector3 p1, Vector3 t1)
			{
				this.p0 = p0;
				this.t0 = t0;
				this.p1 = p1;
				this.t1 = t1;
			}

			/// <summary>
			/// Tangents are three times the first and last legs of the control polygon, the inverse
			/// of Bezier.Spline's division by 3. Example: Bezier points 0, 1, 2, 3 on one axis give
			/// t0 = t1 = 3.
			/// </summary>
			public static explicit operator Hermite.Spline(Bezier.Spline bezier)
			{
				Hermite.Spline result;
				result.p0 = bezier.p0;
				result.t0 = (bezier.p1 - bezier.p0) * 3f;
				result.p1 = bezier.p3;
				result.t1 = (bezier.p3 - bezier.p2) * 3f;
				return result;
			}

			public Vector3 p0;

			public Vector3 t0;

			public Vector3 p1;

			public Vector3 t1;
		}

		private delegate float CalculateSegmentLengthDelegate(in Vector3 start, in Vector3 end, in Vector3 startTangent, in Vector3 endTangent);

		private delegate float FindClosestPointOnSegmentDelegate(in float3 start, in float3 end, in float3 startTangent, in float3 endTangent, in float3 targetPoint, out float4 outPosition, out float3 outDerivative);

		public delegate void SplitFunction(in Hermite.Spline curve, float t, out Hermite.Spline left, out Hermite.Spline right);

		internal static partial class SplitDirectCall
		{
			/// <summary>
			/// BurstDiscard drops this body under Burst, so the pointer stays zero there. In
			/// managed code the pointer for tx is resolved once from DeferredCompilation and cached
			/// in Pointer.
			/// </summary>
			[BurstDiscard]
			private static unsafe void GetFunctionPointerDiscard(ref IntPtr pointer)
			{
				if (Hermite.SplitDirectCall.Pointer == (IntPtr)0)
				{
					Hermite.SplitDirectCall.Pointer = (IntPtr)BurstCompiler.GetILPPMethodFunctionPointer2(Hermite.SplitDirectCall.DeferredCompilation, typeof(Hermite).GetMethod("tx", new Type[]
					{
						typeof(Hermite.Spline).MakeByRefType(),
						typeof(float),
						typeof(Hermite.Spline).MakeByRefType(),
						typeof(Hermite.Spline).MakeByRefType()
					}).MethodHandle, typeof(Hermite.SplitFunction).TypeHandle);
				}
				pointer = Hermite.SplitDirectCall.Pointer;
			}

			private static IntPtr GetFunctionPointer()
			{
				IntPtr result = (IntPtr)0;
				Hermite.SplitDirectCall.GetFunctionPointerDiscard(ref result);
				return result;
			}

			/// <summary>
			/// Registers the public Split by its by-ref signature. GetFunctionPointerDiscard needs
			/// the handle stored in DeferredCompilation, so the static constructor must run first.
			/// </summary>
			public static void Constructor()
			{
				Hermite.SplitDirectCall.DeferredCompilation = BurstCompiler.CompileILPPMethod2(typeof(Hermite).GetMethod("Split", new Type[]
				{
					typeof(Hermite.Spline).MakeByRefType(),
					typeof(float),
					typeof(Hermite.Spline).MakeByRefType(),
					typeof(Hermite.Spline).MakeByRefType()
				}).MethodHandle);
			}

			public static void Initialize()
			{
			}

			static SplitDirectCall()
			{
				Hermite.SplitDirectCall.Constructor();
			}

			private static IntPtr Pointer;

			private static IntPtr DeferredCompilation;
		}

		public delegate void BoundsFunction(in Hermite.Spline curve, out Bounds result);

		internal static partial class BoundsDirectCall
		{
			[BurstDiscard]
			private static unsafe void GetFunctionPointerDiscard(ref IntPtr pointer)
			{
				if (Hermite.BoundsDirectCall.Pointer == (IntPtr)0)
				{
					Hermite.BoundsDirectCall.Pointer = (IntPtr)BurstCompiler.GetILPPMethodFunctionPointer2(Hermite.BoundsDirectCall.DeferredCompilation, typeof(Hermite).GetMethod("ty", new Type[]
					{
						typeof(Hermite.Spline).MakeByRefType(),
						typeof(Bounds).MakeByRefType()
					}).MethodHandle, typeof(Hermite.BoundsFunction).TypeHandle);
				}
				pointer = Hermite.BoundsDirectCall.Pointer;
			}

			private static IntPtr GetFunctionPointer()
			{
				IntPtr result = (IntPtr)0;
				Hermite.BoundsDirectCall.GetFunctionPointerDiscard(ref result);
				return result;
			}

			/// <summary>
			/// NonPublic and Static flags with two by-ref parameters select the private Bounds
			/// overload, not the public one that returns Bounds.
			/// </summary>
			public static void Constructor()
			{
				Hermite.BoundsDirectCall.DeferredCompilation = BurstCompiler.CompileILPPMethod2(typeof(Hermite).GetMethod("Bounds", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[]
				{
					typeof(Hermite.Spline).MakeByRefType(),
					typeof(Bounds).MakeByRefType()
				}, null).MethodHandle);
			}

			public static void Initialize()
			{
			}

			static BoundsDirectCall()
			{
				Hermite.BoundsDirectCall.Constructor();
			}

			private static IntPtr Pointer;

			private static IntPtr DeferredCompilation;
		}

		public delegate float SegmentLengthFunction(in Vector3 start, in Vector3 end, in Vector3 startTangent, in Vector3 endTangent);

		internal static partial class SegmentLengthDirectCall
		{
			[BurstDiscard]
			private static unsafe void GetFunctionPointerDiscard(ref IntPtr pointer)
			{
				if (Hermite.SegmentLengthDirectCall.Pointer == (IntPtr)0)
				{
					Hermite.SegmentLengthDirectCall.Pointer = (IntPtr)BurstCompiler.GetILPPMethodFunctionPointer2(Hermite.SegmentLengthDirectCall.DeferredCompilation, typeof(Hermite).GetMethod("tz", new Type[]
					{
						typeof(Vector3).MakeByRefType(),
						typeof(Vector3).MakeByRefType(),
						typeof(Vector3).MakeByRefType(),
						typeof(Vector3).MakeByRefType()
					}).MethodHandle, typeof(Hermite.SegmentLengthFunction).TypeHandle);
				}
				pointer = Hermite.SegmentLengthDirectCall.Pointer;
			}

			private static IntPtr GetFunctionPointer()
			{
				IntPtr result = (IntPtr)0;
				Hermite.SegmentLengthDirectCall.GetFunctionPointerDiscard(ref result);
				return result;
			}

			public static void Constructor()
			{
				Hermite.SegmentLengthDirectCall.DeferredCompilation = BurstCompiler.CompileILPPMethod2(typeof(Hermite).GetMethod("CalculateSegmentLength", new Type[]
				{
					typeof(Vector3).MakeByRefType(),
					typeof(Vector3).MakeByRefType(),
					typeof(Vector3).MakeByRefType(),
					typeof(Vector3).MakeByRefType()
				}).MethodHandle);
			}

			public static void Initialize()
			{
			}

			static SegmentLengthDirectCall()
			{
				Hermite.SegmentLengthDirectCall.Constructor();
			}

			private static IntPtr Pointer;

			private static IntPtr DeferredCompilation;
		}

		public delegate float ClosestPointFunction(in float3 start, in float3 end, in float3 startTangent, in float3 endTangent, in float3 targetPoint, out float4 outPosition, out float3 outDerivative);

		internal static partial class ClosestPointDirectCall
		{
			/// <summary>
			/// Same lazy resolution for ua, matched by five by-ref float3 inputs and the float4 and
			/// float3 outputs.
			/// </summary>
			[BurstDiscard]
			private static unsafe void GetFunctionPointerDiscard(ref IntPtr pointer)
			{
				if (Hermite.ClosestPointDirectCall.Pointer == (IntPtr)0)
				{
					Hermite.ClosestPointDirectCall.Pointer = (IntPtr)BurstCompiler.GetILPPMethodFunctionPointer2(Hermite.ClosestPointDirectCall.DeferredCompilation, typeof(Hermite).GetMethod("ua", new Type[]
					{
						typeof(float3).MakeByRefType(),
						typeof(float3).MakeByRefType(),
						typeof(float3).MakeByRefType(),
						typeof(float3).MakeByRefType(),
						typeof(float3).MakeByRefType(),
						typeof(float4).MakeByRefType(),
						typeof(float3).MakeByRefType()
					}).MethodHandle, typeof(Hermite.ClosestPointFunction).TypeHandle);
				}
				pointer = Hermite.ClosestPointDirectCall.Pointer;
			}

			private static IntPtr GetFunctionPointer()
			{
				IntPtr result = (IntPtr)0;
				Hermite.ClosestPointDirectCall.GetFunctionPointerDiscard(ref result);
				return result;
			}

			public static void Constructor()
			{
				Hermite.ClosestPointDirectCall.DeferredCompilation = BurstCompiler.CompileILPPMethod2(typeof(Hermite).GetMethod("FindClosestPointOnSegment", new Type[]
				{
					typeof(float3).MakeByRefType(),
					typeof(float3).MakeByRefType(),
					typeof(float3).MakeByRefType(),
					typeof(float3).MakeByRefType(),
					typeof(float3).MakeByRefType(),
					typeof(float4).MakeByRefType(),
					typeof(float3).MakeByRefType()
				}).MethodHandle);
			}

			public static void Initialize()
			{
			}

			/// <summary>
			/// Runs on first use of the class, so DeferredCompilation is set before
			/// GetFunctionPointerDiscard reads it.
			/// </summary>
			static ClosestPointDirectCall()
			{
				Hermite.ClosestPointDirectCall.Constructor();
			}

			private static IntPtr Pointer;

			private static IntPtr DeferredCompilation;
		}
	}
}
