// Stand-in for Unity.Burst.BurstCompiler and FunctionPointer<T> (Burst package): nothing is compiled,
// so the ILPP hooks hand back null and a "compiled" function pointer just calls the managed delegate.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Unity.Burst
{
    public static class BurstCompiler
    {
        private static readonly Dictionary<IntPtr, Delegate> s_Delegates = new Dictionary<IntPtr, Delegate>();

        public static bool IsEnabled => false;

        public static FunctionPointer<T> CompileFunctionPointer<T>(T delegateMethod) where T : class
        {
            var d = (Delegate)(object)delegateMethod;
            IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(d));
            lock (s_Delegates)
            {
                s_Delegates[handle] = d;
            }
            return new FunctionPointer<T>(handle);
        }

        /// <summary>Called by Burst's generated direct-call glue; there is no compiled code, so it returns zero.</summary>
        public static IntPtr CompileILPPMethod2(RuntimeMethodHandle burstMethodHandle)
        {
            return IntPtr.Zero;
        }

        /// <summary>Called by Burst's generated direct-call glue; null tells the caller to run the managed body.</summary>
        public static unsafe void* GetILPPMethodFunctionPointer2(IntPtr ilppMethod, RuntimeMethodHandle managedMethodHandle, RuntimeTypeHandle delegateTypeHandle)
        {
            return null;
        }

        internal static Delegate Lookup(IntPtr ptr)
        {
            lock (s_Delegates)
            {
                return s_Delegates.TryGetValue(ptr, out var d) ? d : null;
            }
        }
    }

    public readonly struct FunctionPointer<T>
    {
        private readonly IntPtr _ptr;

        public FunctionPointer(IntPtr ptr)
        {
            _ptr = ptr;
        }

        public IntPtr Value => _ptr;

        public bool IsCreated => _ptr != IntPtr.Zero;

        public T Invoke
        {
            get
            {
                var d = BurstCompiler.Lookup(_ptr);
                if (d != null)
                {
                    return (T)(object)d;
                }
                return (T)(object)Marshal.GetDelegateForFunctionPointer(_ptr, typeof(T));
            }
        }
    }
}
