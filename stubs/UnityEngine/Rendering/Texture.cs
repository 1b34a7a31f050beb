// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine): sizes and formats kept, nothing drawn.
using System;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public virtual int height
        {
            get => m_Height;
            set => m_Height = value;
        }

        /// <summary>
        /// This is a fixed value in this stub, whatever TextureFormat was given, while Unity
        /// reports the format the texture actually has.
        /// </summary>
        public virtual GraphicsFormat graphicsFormat => GraphicsFormat.R8G8B8A8_UNorm;
        public uint updateCount { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// mipChain and linear are ignored, while in Unity they decide whether mipmaps are made and
        /// whether colour data is treated as linear rather than sRGB.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            format = textureFormat;
        }

        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// Apply only counts calls here, while Unity also uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() => updateCount++;
        public void Apply(bool updateMipmaps) => updateCount++;
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => updateCount++;

        public bool Reinitialize(int width, int height)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            return true;
        }

        public bool Resize(int width, int height) => Reinitialize(width, height);
    }

    public class RenderTexture : Texture
    {
        private bool m_Created;
        private RenderTextureDescriptor m_Desc;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
            : this(new RenderTextureDescriptor(width, height, format, depth))
        {
        }

        /// <summary>
        /// readWrite is dropped here, while in Unity it chooses between sRGB and linear colour
        /// conversion.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            : this(width, height, depth, format)
        {
        }

        public RenderTexture(int width, int height, int depth, GraphicsFormat format)
            : this(new RenderTextureDescriptor(width, height) { graphicsFormat = format, depthBufferBits = depth })
        {
        }

        public RenderTexture(int width, int height, GraphicsFormat colorFormat, GraphicsFormat depthStencilFormat)
            : this(new RenderTextureDescriptor(width, height) { graphicsFormat = colorFormat, depthStencilFormat = depthStencilFormat })
        {
        }

        public RenderTexture(RenderTextureDescriptor desc)
        {
            m_Desc = desc;
            m_Width = desc.width;
            m_Height = desc.height;
        }

        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.descriptor)
        {
        }

        public static RenderTexture active { get; set; }

        public override int width
        {
            get => m_Width;
            set { m_Width = value; m_Desc.width = value; }
        }

        public override int height
        {
            get => m_Height;
            set { m_Height = value; m_Desc.height = value; }
        }

        public RenderTextureDescriptor descriptor
        {
            get => m_Desc;
            set { m_Desc = value; m_Width = value.width; m_Height = value.height; }
        }

        public override GraphicsFormat graphicsFormat => m_Desc.graphicsFormat;
        public RenderTextureFormat format { get => m_Desc.colorFormat; set => m_Desc.colorFormat = value; }
        public int depth { get => m_Desc.depthBufferBits; set => m_Desc.depthBufferBits = value; }

        /// <summary>
        /// Nothing is allocated here, while Unity creates the GPU resource.
        /// </summary>
        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public void Release() => m_Created = false;
        public bool IsCreated() => m_Created;
    }

    public struct RenderTextureDescriptor
    {
        public int width;
        public int height;
        public GraphicsFormat graphicsFormat;
        public GraphicsFormat depthStencilFormat;
        public int depthBufferBits;

        public RenderTextureDescriptor(int width, int height) : this(width, height, RenderTextureFormat.Default, 0)
        {
        }

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat) : this(width, height, colorFormat, 0)
        {
        }

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
        {
            this.width = width;
            this.height = height;
            graphicsFormat = GraphicsFormat.R8G8B8A8_UNorm;
            depthStencilFormat = depthBufferBits > 0 ? GraphicsFormat.D24_UNorm_S8_UInt : GraphicsFormat.None;
            this.depthBufferBits = depthBufferBits;
            m_ColorFormat = colorFormat;
        }

        private RenderTextureFormat m_ColorFormat;

        public RenderTextureFormat colorFormat
        {
            get => m_ColorFormat;
            set => m_ColorFormat = value;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public enum RenderTextureReadWrite
    {
        Default,
        Linear
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R8G8B8A8_UNorm = 4,
        D24_UNorm_S8_UInt = 92
    }

    [Flags]
    public enum TextureCreationFlags
    {
        None = 0
    }
}
