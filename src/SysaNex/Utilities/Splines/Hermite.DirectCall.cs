/*
 * Routes four Hermite spline operations either through a function pointer or to managed code. Each
 * Invoke tests BurstCompiler.IsEnabled and fetches its own pointer from GetFunctionPointer. If the
 * pointer is non-zero, it calls it through an unmanaged Cdecl delegate whose parameter list copies
 * the managed method's. Otherwise it runs tx, ty, tz or ua with the same arguments. Void calls
 * return right after the pointer call, and calls with a result return the pointer's value
 * directly.
 */
using System;
using Unity.Burst;
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex.Utilities.Splines
{
	public static partial class Hermite
	{
		internal static partial class SplitDirectCall
		{
			/// <summary>
			/// Calls the Burst-compiled tx when Burst is on and hands back a pointer, otherwise the
			/// managed tx. The other direct calls below follow the same pattern.
			/// </summary>
			public static unsafe void Invoke(in Hermite.Spline curve, float t, out Hermite.Spline left, out Hermite.Spline right)
			{
				if (BurstCompiler.IsEnabled)
				{
					IntPtr functionPointer = Hermite.SplitDirectCall.GetFunctionPointer();
					if (functionPointer != (IntPtr)0)
					{
						((delegate* unmanaged[Cdecl]<in Hermite.Spline, float, out Hermite.Spline, out Hermite.Spline, void>)functionPointer)(in curve, t, out left, out right);
						// Returning right after the pointer call keeps tx from also running and
						// writing left and right a second time.
						return;
					}
				}
				Hermite.tx(in curve, t, out left, out right);
			}
		}

		internal static partial class BoundsDirectCall
		{
			public static unsafe void Invoke(in Hermite.Spline curve, out Bounds result)
			{
				if (BurstCompiler.IsEnabled)
				{
					IntPtr functionPointer = Hermite.BoundsDirectCall.GetFunctionPointer();
					if (functionPointer != (IntPtr)0)
					{
						((delegate* unmanaged[Cdecl]<in Hermite.Spline, out Bounds, void>)functionPointer)(in curve, out result);
						return;
					}
				}
				Hermite.ty(in curve, out result);
			}
		}

		internal static partial class SegmentLengthDirectCall
		{
			public static unsafe float Invoke(in Vector3 start, in Vector3 end, in Vector3 startTangent, in Vector3 endTangent)
			{
				if (BurstCompiler.IsEnabled)
				{
					IntPtr functionPointer = Hermite.SegmentLengthDirectCall.GetFunctionPointer();
					if (functionPointer != (IntPtr)0)
					{
						// The pointer call yields the float itself, so its value is returned at
						// once, with no out value to fill as in the void direct calls above.
						return ((delegate* unmanaged[Cdecl]<in Vector3, in Vector3, in Vector3, in Vector3, float>)functionPointer)(in start, in end, in startTangent, in endTangent);
					}
				}
				return Hermite.tz(in start, in end, in startTangent, in endTangent);
			}
		}

		internal static partial class ClosestPointDirectCall
		{
			public static unsafe float Invoke(in float3 start, in float3 end, in float3 startTangent, in float3 endTangent, in float3 targetPoint, out float4 outPosition, out float3 outDerivative)
			{
				if (BurstCompiler.IsEnabled)
				{
					IntPtr functionPointer = Hermite.ClosestPointDirectCall.GetFunctionPointer();
					if (functionPointer != (IntPtr)0)
					{
						// outPosition is a float4 while the other vectors are float3, and the
						// pointer type must list exactly that. A mismatched signature would make
						// the unmanaged call read or write the arguments with the wrong layout.
						return ((delegate* unmanaged[Cdecl]<in float3, in float3, in float3, in float3, in float3, out float4, out float3, float>)functionPointer)(in start, in end, in startTangent, in endTangent, in targetPoint, out outPosition, out outDerivative);
					}
				}
				return Hermite.ua(in start, in end, in startTangent, in endTangent, in targetPoint, out outPosition, out outDerivative);
			}
		}
	}
}
