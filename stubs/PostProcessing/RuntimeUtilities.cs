// Stand-in for RuntimeUtilities (Unity Post Processing v2, with the game's fork's 4-argument BlitFullscreenTriangle): blits record into the command buffer and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public static class RuntimeUtilities
    {
        public static Texture2D whiteTexture => Texture2D.whiteTexture;
        public static Texture2D blackTexture => Texture2D.blackTexture;
        public static bool scriptableRenderPipelineActive => false;
        public static bool supportsDeferredShading => true;
        public static bool supportsDepthNormals => true;
        public static bool isSinglePassStereoEnabled => false;
        public static bool isVREnabled => false;
        public static bool isLinearColorSpace => QualitySettings.activeColorSpace == ColorSpace.Linear;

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

        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination,
            RenderTargetIdentifier depth, PropertySheet propertySheet, int pass, bool clear = false, Rect? viewport = null)
        {
            cmd.Blit(source, destination, propertySheet.material, pass);
        }

        public static void SetRenderTargetWithLoadStoreAction(this CommandBuffer cmd, RenderTargetIdentifier rt,
            RenderBufferLoadAction loadAction, RenderBufferStoreAction storeAction)
        {
            cmd.SetRenderTarget(rt);
        }

        public static void BuiltinBlit(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination)
        {
            cmd.Blit(source, destination);
        }

        public static void BuiltinBlit(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, Material mat, int pass = 0)
        {
            cmd.Blit(source, destination, mat, pass);
        }

        public static float Exp2(float x) => MathF.Exp(x * 0.69314718055994530941723212145818f);

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }

        public static bool IsPostProcessingActive(PostProcessLayer layer) => layer != null && layer.enabled;

        public static IEnumerable<Type> GetAllTypesDerivedFrom<T>()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.IsSubclassOf(typeof(T)))
                    {
                        yield return t;
                    }
                }
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum RenderBufferLoadAction
    {
        Load = 0,
        Clear = 1,
        DontCare = 2
    }

    public enum RenderBufferStoreAction
    {
        Store = 0,
        Resolve = 1,
        StoreAndResolve = 2,
        DontCare = 3
    }
}
