// Stand-in for AOT.MonoPInvokeCallbackAttribute (Unity engine, IL2CPP): a plain marker.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
