// Stand-in for PostProcessRenderContext, PropertySheet and PropertySheetFactory (Unity Post Processing v2): what a renderer's Render reads; nothing draws.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessRenderContext
    {
        private Camera m_Camera;

        public Camera camera
        {
            get => m_Camera;
            // A null camera is accepted here and leaves width and height as they were; the stock
            // setter reads the camera's fields without a null check and so throws.
            set
            {
                m_Camera = value;
                if (value != null)
                {
                    width = value.pixelWidth;
                    height = value.pixelHeight;
                }
            }
        }

        public CommandBuffer command { get; set; }
        public RenderTargetIdentifier source { get; set; }
        public RenderTargetIdentifier destination { get; set; }
        public PropertySheetFactory propertySheets { get; internal set; } = new PropertySheetFactory();
        public Dictionary<string, object> userData { get; private set; } = new Dictionary<string, object>();
        public int width { get; private set; }
        public int height { get; private set; }
        public PostProcessLayer.Antialiasing antialiasing { get; internal set; }

        public void Reset()
        {
            m_Camera = null;
            width = 0;
            height = 0;
            command = null;
            source = default;
            destination = default;
            userData.Clear();
        }
    }

    public sealed class PropertySheet
    {
        public MaterialPropertyBlock properties { get; private set; }
        public Material material { get; private set; }

        internal PropertySheet(Material material)
        {
            this.material = material;
            properties = new MaterialPropertyBlock();
        }

        public void EnableKeyword(string keyword) => material.EnableKeyword(keyword);
        public void DisableKeyword(string keyword) => material.DisableKeyword(keyword);

        /// <summary>
        /// Destroys the material at once even at play time, where the stock sheet goes through
        /// RuntimeUtilities.Destroy.
        /// </summary>
        internal void Release()
        {
            Object.DestroyImmediate(material);
            material = null;
        }
    }

    public sealed class PropertySheetFactory
    {
        private readonly Dictionary<Shader, PropertySheet> m_Sheets = new Dictionary<Shader, PropertySheet>();

        /// <summary>Looks the shader up by name; the stand-in's Shader.Find never fails.</summary>
        public PropertySheet Get(string shaderName) => Get(Shader.Find(shaderName));

        public PropertySheet Get(Shader shader)
        {
            if (shader == null)
            {
                throw new ArgumentException("Invalid shader (null)");
            }
            if (!m_Sheets.TryGetValue(shader, out PropertySheet sheet))
            {
                var material = new Material(shader)
                {
                    name = "PostProcess - " + shader.name.Substring(shader.name.LastIndexOf('/') + 1),
                    hideFlags = HideFlags.DontSave
                };
                sheet = new PropertySheet(material);
                m_Sheets.Add(shader, sheet);
            }
            return sheet;
        }

        public void Release()
        {
            foreach (PropertySheet sheet in m_Sheets.Values)
            {
                sheet.Release();
            }
            m_Sheets.Clear();
        }
    }
}
