// Stand-in for the UImGui fork's Unity-typed ImGui.NET vectors: lower-case x/y/z/w on the System.Numerics vectors that the real
// ImGui.NET returns (GetWindowSize().x, GetStyle().ItemSpacing.y).
namespace ImGuiNET
{
    public static class UnityVectorExtensions
    {
        extension(System.Numerics.Vector2 v)
        {
            public float x => v.X;
            public float y => v.Y;
        }

        extension(System.Numerics.Vector4 v)
        {
            public float x => v.X;
            public float y => v.Y;
            public float z => v.Z;
            public float w => v.W;
        }
    }
}
