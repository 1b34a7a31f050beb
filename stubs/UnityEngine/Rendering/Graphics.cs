// Stand-in for UnityEngine.Graphics (Unity engine): blits and draws do nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Each blit here copies no pixels; in Unity a blit renders the source into the
        /// destination, through the material when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) { }
        public static void ExecuteCommandBuffer(CommandBuffer buffer) { }
    }
}
