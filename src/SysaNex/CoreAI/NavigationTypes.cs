/*
 * Types for a Burst path post-processing hook. A processor supplies native function pointers that
 * take the pathfinding job data by reference. That data struct bundles the nav mesh query, the
 * output path lists and an untyped pointer to the processor instance. The file also holds agent
 * locomotion enums and avoidance settings.
 */
using System;
using System.Runtime.InteropServices;
using Unity.Burst;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Experimental.AI;

namespace SysaNex.CoreAI
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PostProcessPathDelegate(ref PathfindingJobData data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DisposePostProcessDelegate(IntPtr ptr);

    public interface INavPathPostProcessor
    {
        FunctionPointer<PostProcessPathDelegate> GetProcessorFunction();
        FunctionPointer<DisposePostProcessDelegate> GetDisposalDelegate();
    }

    /// <summary>
    /// Both members are negative, which leaves zero and positive values outside the named members.
    /// </summary>
    public enum NavQueryStatus
    {
        ClientIDNotFound = -2,
        Running = -1
    }

    public enum LocomotionSpeed
    {
        Walking,
        Running,
        Custom
    }

    public enum NavigationAgentState
    {
        Moving,
        Standing,
        Stopping
    }

    public struct PathfindingJobData
    {
        /// <summary>
        /// Unity's job safety checks reject raw pointers in job structs unless they carry this
        /// attribute.
        /// </summary>
        [NativeDisableUnsafePtrRestriction]
        public unsafe void* postProcessorInstance;

        public NavMeshQuery query;

        public Unity.Collections.NativeList<NavMeshLocation> path;
        public Unity.Collections.NativeList<float> vertexSide;

        public int agentTypeID;
    }

    [Serializable]
    public struct NavigationAgentAvoidanceParameters
    {
        [Min(0f)]
        public float radius;

        public int priority;

        [Min(0f)]
        public float predictionTime;
        
        [AngleProperty(AngleEditType.Cos, 0f, 90f)]
        public float fieldOfView;
    }
}
