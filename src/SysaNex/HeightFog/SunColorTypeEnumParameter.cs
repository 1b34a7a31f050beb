/*
 * Lets a SunColorMode value act as an overridable post-processing volume parameter.
 */
using UnityEngine.Rendering.PostProcessing;

namespace SysaNex.HeightFog
{
    [System.Serializable]
    public class SunColorTypeEnumParameter : ParameterOverride<SunColorMode>
    {
    }
}
