/*
 * Serializable language record: id, display and native names, a fallback string and a credit
 * string.
 */
using System;
using UnityEngine;

[Serializable]
public struct LanguageDescriptor
{
    public string id;
    public string name;
    public string nativeName;
    public string fallback;
    public string credit;
    
}
