/*
 * Routes two Bezier spline calls either through a function pointer or to managed code. Each Invoke
 * checks BurstCompiler.IsEnabled, asks its own GetFunctionPointer for a pointer and, if it is
 * non-zero, calls it through an unmanaged Cdecl signature that has to list the same parameters as
 * the managed method. Otherwise, or with Burst off, it calls ub or uc with the same arguments.
 */
using System;
using Unity.Burst;
using Unity.Mathematics;
using UnityEngine;

namespace SysaNex.Utilities.Splines
{
	public static partial class Bezier
	{
		internal static partial class BoundsDirectCall
		{
			/// <summary>
			/// Calls the Burst-compiled ub when Burst is on and hands back a pointer, otherwise the
			/// managed ub.
			/// </summary>
			public static unsafe void Invoke(in Bezier.Spline spline, out Bounds outBounds)
			{
				if (BurstCompiler.IsEnabled)
				{
					IntPtr functionPointer = Bezier.BoundsDirectCall.GetFunctionPointer();
					if (functionPointer != (IntPtr)0)
					{
						((delegate* unmanaged[Cdecl]<in Bezier.Spline, out Bounds, void>)functionPointer)(in spline, out outBounds);
						// Returning here keeps ub from also running and writing outBounds a second
						// time.
						return;
					}
				}
				Bezier.ub(in spline, out outBounds);
			}
		}

		internal static partial class SolveQuadraticCurveDirectCall
		{
			public static unsafe void Invoke(in float3 p0, in float3 p1, in float3 p2, in float3 p3, float t, out float3 result)
			{
				if (BurstCompiler.IsEnabled)
				{
					IntPtr functionPointer = Bezier.SolveQuadraticCurveDirectCall.GetFunctionPointer();
					if (functionPointer != (IntPtr)0)
					{
						((delegate* unmanaged[Cdecl]<in float3, in float3, in float3, in float3, float, out float3, void>)functionPointer)(in p0, in p1, in p2, in p3, t, out result);
						return;
					}
				}
				// The same fallback as above: a zero pointer or Burst switched off both land here.
				Bezier.uc(in p0, in p1, in p2, in p3, t, out result);
			}
		}
	}
}
