/*
 * Attribute that stores a method name string.
 */
using System;

public class PointerViewAttribute : Attribute
{
    public PointerViewAttribute(string method)
    {
        Method = method;
    }

    public string Method { get; }
}
