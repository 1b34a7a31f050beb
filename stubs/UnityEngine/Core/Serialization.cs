// Stand-in for UnityEngine.Serialization, UnityEngine.Scripting and UnityEngine.Assertions (Unity engine).
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum
        | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    public class PreserveAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public class RequireAttributeUsagesAttribute : Attribute { }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? userMessage + "\n" + message : message) { }
    }

    // Failures are logged as assertions (Unity's default), or thrown when raiseExceptions is set.
    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions)
                throw new AssertionException(message, userMessage);
            Debug.LogAssertion(userMessage != null ? userMessage + "\n" + message : message);
        }

        /// <summary>
        /// These calls always run in this stub. Unity's Assert methods carry
        /// [Conditional("UNITY_ASSERTIONS")], so the compiler removes calls to them wherever that
        /// symbol is not defined.
        /// </summary>
        public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
        public static void IsNull<T>(T value, string message) where T : class
        {
            if (value is Object o ? o != null : value != null)
                Fail("Value was not Null", message);
        }
    }
}
