/*
 * Marker attribute, usable at most once on a field or property.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class BinaryPropertyAttribute : Attribute
{
}
