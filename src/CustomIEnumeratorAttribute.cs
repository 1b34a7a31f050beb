/*
 * Attribute for a field or property that stores a method name given as a string.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class CustomIEnumeratorAttribute : Attribute
{
    public CustomIEnumeratorAttribute(string method)
    {
        Method = method;
    }

    public string Method { get; }
}
