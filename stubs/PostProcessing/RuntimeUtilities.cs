// Stand-in for RuntimeUtilities (Unity Post Processing v2, with the game's fork's 4-argument BlitFullscreenTriangle): blits record into the command buffer and draw nothing.
namespace UnityEngine.Rendering.PostProcessing
{
    public static class RuntimeUtilities
    {
        /// <summary>
        /// Clear and viewport are ignored; stock Post Processing draws a fullscreen triangle rather
        /// than calling Blit.
        /// </summary>
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination,
            bool clear = false, Rect? viewport = null)
        {
            cmd.Blit(source, destination);
        }

        /// <summary>The fork's overload: the sheet's first pass.</summary>
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination,
            PropertySheet propertySheet)
        {
            BlitFullscreenTriangle(cmd, source, destination, propertySheet, 0);
        }

        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination,
            PropertySheet propertySheet, int pass, bool clear = false, Rect? viewport = null)
        {
            cmd.Blit(source, destination, propertySheet.material, pass);
        }

        /// <summary>
        /// The depth target is ignored here.
        /// </summary>
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination,
            RenderTargetIdentifier depth, PropertySheet propertySheet, int pass, bool clear = false, Rect? viewport = null)
        {
            cmd.Blit(source, destination, propertySheet.material, pass);
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
    }
}
