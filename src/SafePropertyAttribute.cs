/*
 * Marker attribute with no data.
 */
using System;

public class SafePropertyAttribute : Attribute
{
}
