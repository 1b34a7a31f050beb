// Stand-in for outside packages that src/ imports but uses no type from (PrimeTween, MyBox, NaughtyAttributes,
// cherrydev, Drawing (ALINE), Tryhardsnake, Unity.IntegerTime, Unity.AI.Navigation.Samples): each namespace
// exists so that the using directives resolve.
namespace PrimeTween
{
    internal static class PrimeTweenStandIn
    {
    }
}

namespace MyBox
{
    internal static class MyBoxStandIn
    {
    }
}

namespace NaughtyAttributes
{
    internal static class NaughtyAttributesStandIn
    {
    }
}

namespace cherrydev
{
    internal static class CherrydevStandIn
    {
    }
}

namespace Drawing
{
    internal static class DrawingStandIn
    {
    }
}

namespace Tryhardsnake
{
    internal static class TryhardsnakeStandIn
    {
    }
}

namespace Unity.IntegerTime
{
    internal static class IntegerTimeStandIn
    {
    }
}

namespace Unity.AI.Navigation.Samples
{
    internal static class NavigationSamplesStandIn
    {
    }
}

namespace Unity.AI.Navigation
{
    // Stand-in for the AI Navigation package's marker that keeps an object out of baked NavMeshes.
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ExcludeFromNavmeshAttribute : System.Attribute
    {
    }
}
