/*
 * Attribute that carries either a fixed element name or an enum type. Each constructor sets only
 * one of the two.
 */
using System;

public class ArrayElementNameAttribute : Attribute
{
    public ArrayElementNameAttribute(string usedName)
    {
        UsedName = usedName;
    }

    public ArrayElementNameAttribute(Type enumType)
    {
        EnumType = enumType;
    }

    public string UsedName { get; }
    public Type EnumType { get; }
}
