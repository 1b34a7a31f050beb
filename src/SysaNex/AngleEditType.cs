/*
 * Angle edit modes with explicit values: Cos 1, Sin 2, Radians 3.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace SysaNex
{
    public enum AngleEditType
    {     
        Cos = 0x01,      
        Sin = 0x02,    
        Radians = 0x03
    }
}
