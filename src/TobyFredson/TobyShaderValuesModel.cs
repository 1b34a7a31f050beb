/*
 * Season and wind settings grouped together; GentleBreeze is the zero default wind type.
 */
namespace TobyFredson
{
    public struct TobyShaderValuesModel
    {
        public float season;
        public TobyWindType windType;
        public float windStrength;
        public float windSpeed;
    }

    public enum TobyWindType
    {
        GentleBreeze,
        WindOff
    }
}
