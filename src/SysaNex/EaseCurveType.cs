namespace SysaNex
{
    /// <summary>
    /// Built-in easing curves, evaluated by CurveExtensions.Evaluate; Custom reads the
    /// AnimationCurve of an EaseCurve instead.
    /// </summary>
    public enum EaseCurveType
    {
        Linear,
        EaseInSin,
        EaseOutSin,
        EaseInOutSin,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuart,
        EaseOutQuart,
        EaseInOutQuart,
        EaseInExp,
        EaseOutExp,
        EaseInOutExp,
        EaseInCircle,
        EaseOutCircle,
        EaseInOutCircle,
        Custom
    }
}
