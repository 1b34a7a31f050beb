// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine): sizes, formats and pixels kept in memory, nothing drawn.
using System;
using System.Collections.Generic;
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

        public virtual GraphicsFormat graphicsFormat => GraphicsFormat.R8G8B8A8_UNorm;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public TextureWrapMode wrapModeU { get => wrapMode; set => wrapMode = value; }
        public TextureWrapMode wrapModeV { get => wrapMode; set => wrapMode = value; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public int mipmapCount => 1;
        public bool isReadable => true;
        public Vector2 texelSize => new Vector2(m_Width > 0 ? 1f / m_Width : 0f, m_Height > 0 ? 1f / m_Height : 0f);
        public uint updateCount { get; protected set; }

        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
        public void IncrementUpdateCount() => updateCount++;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private static Texture2D s_White;
        private static Texture2D s_Black;
        private static Texture2D s_Gray;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            format = textureFormat;
            m_Pixels = new Color[m_Width * m_Height];
        }

        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public TextureFormat format { get; private set; }

        public static Texture2D whiteTexture => s_White ??= Filled(new Color(1f, 1f, 1f, 1f), "UnityWhite");
        public static Texture2D blackTexture => s_Black ??= Filled(new Color(0f, 0f, 0f, 1f), "UnityBlack");
        public static Texture2D grayTexture => s_Gray ??= Filled(new Color(0.5f, 0.5f, 0.5f, 1f), "UnityGray");

        private static Texture2D Filled(Color c, string n)
        {
            var t = new Texture2D(4, 4) { name = n };
            for (int i = 0; i < t.m_Pixels.Length; i++)
            {
                t.m_Pixels[i] = c;
            }
            return t;
        }

        private int Index(int x, int y)
        {
            x = Math.Clamp(x, 0, m_Width - 1);
            y = Math.Clamp(y, 0, m_Height - 1);
            return y * m_Width + x;
        }

        public void SetPixel(int x, int y, Color color) => m_Pixels[Index(x, y)] = color;
        public Color GetPixel(int x, int y) => m_Pixels[Index(x, y)];
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * (m_Width - 1)), (int)(v * (m_Height - 1)));

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    int k = j * blockWidth + i;
                    if (k < colors.Length)
                    {
                        SetPixel(x + i, y + j, colors[k]);
                    }
                }
            }
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    result[j * blockWidth + i] = GetPixel(x + i, y + j);
                }
            }
            return result;
        }

        public void Apply() => updateCount++;
        public void Apply(bool updateMipmaps) => updateCount++;
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => updateCount++;

        /// <summary>There is no screen to read from; the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public bool Reinitialize(int width, int height)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }

        public bool Resize(int width, int height) => Reinitialize(width, height);

        public byte[] EncodeToPNG() => Array.Empty<byte>();
        public byte[] EncodeToJPG() => Array.Empty<byte>();
        public byte[] EncodeToJPG(int quality) => Array.Empty<byte>();
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
        public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_Temporary = new List<RenderTexture>();
        private bool m_Created;
        private RenderTextureDescriptor m_Desc;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
            : this(new RenderTextureDescriptor(width, height, format, depth))
        {
        }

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
        public GraphicsFormat depthStencilFormat { get => m_Desc.depthStencilFormat; set => m_Desc.depthStencilFormat = value; }
        public int antiAliasing { get => m_Desc.msaaSamples; set => m_Desc.msaaSamples = value; }
        public int volumeDepth { get => m_Desc.volumeDepth; set => m_Desc.volumeDepth = value; }
        public bool useMipMap { get => m_Desc.useMipMap; set => m_Desc.useMipMap = value; }
        public bool autoGenerateMips { get => m_Desc.autoGenerateMips; set => m_Desc.autoGenerateMips = value; }
        public bool enableRandomWrite { get => m_Desc.enableRandomWrite; set => m_Desc.enableRandomWrite = value; }
        public bool sRGB => m_Desc.sRGB;
        public bool useDynamicScale { get; set; }

        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public void Release() => m_Created = false;
        public bool IsCreated() => m_Created;
        public void DiscardContents() { }
        public void MarkRestoreExpected() { }
        public void GenerateMips() { }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
            => GetTemporary(new RenderTextureDescriptor(width, height, format, depthBuffer));

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, GraphicsFormat format)
            => GetTemporary(new RenderTextureDescriptor(width, height) { graphicsFormat = format, depthBufferBits = depthBuffer });

        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            var rt = new RenderTexture(desc) { name = "TempBuffer" };
            rt.Create();
            s_Temporary.Add(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null)
            {
                s_Temporary.Remove(temp);
                temp.Release();
            }
        }
    }

    public struct RenderTextureDescriptor
    {
        public int width;
        public int height;
        public int msaaSamples;
        public int volumeDepth;
        public int mipCount;
        public GraphicsFormat graphicsFormat;
        public GraphicsFormat depthStencilFormat;
        public int depthBufferBits;
        public UnityEngine.Rendering.TextureDimension dimension;
        public bool sRGB;
        public bool useMipMap;
        public bool autoGenerateMips;
        public bool enableRandomWrite;
        public bool bindMS;
        public bool useDynamicScale;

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
            msaaSamples = 1;
            volumeDepth = 1;
            mipCount = -1;
            graphicsFormat = GraphicsFormat.R8G8B8A8_UNorm;
            depthStencilFormat = depthBufferBits > 0 ? GraphicsFormat.D24_UNorm_S8_UInt : GraphicsFormat.None;
            this.depthBufferBits = depthBufferBits;
            dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
            sRGB = false;
            useMipMap = false;
            autoGenerateMips = true;
            enableRandomWrite = false;
            bindMS = false;
            useDynamicScale = false;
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
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        ARGB2101010 = 8,
        DefaultHDR = 9,
        ARGB64 = 10,
        ARGBFloat = 11,
        RGFloat = 12,
        RGHalf = 13,
        RFloat = 14,
        RHalf = 15,
        R8 = 16,
        ARGBInt = 17,
        RGInt = 18,
        RInt = 19,
        BGRA32 = 20,
        RGB111110Float = 22,
        RG32 = 23,
        RGBAUShort = 24,
        RG16 = 25,
        R16 = 28
    }

    public enum RenderTextureReadWrite
    {
        Default,
        Linear,
        sRGB
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RHalf = 15,
        RGHalf = 16,
        RGBAHalf = 17,
        RFloat = 18,
        RGFloat = 19,
        RGBAFloat = 20,
        BC7 = 25,
        R8 = 63
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce
    }
}

namespace UnityEngine.Rendering
{
    public enum TextureDimension
    {
        Unknown = -1,
        None = 0,
        Any = 1,
        Tex2D = 2,
        Tex3D = 3,
        Cube = 4,
        Tex2DArray = 5,
        CubeArray = 6
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R8_SRGB = 1,
        R8G8B8A8_SRGB = 8,
        R8_UNorm = 5,
        R8G8B8A8_UNorm = 4,
        R16G16B16A16_SFloat = 48,
        R32G32B32A32_SFloat = 52,
        B8G8R8A8_SRGB = 59,
        B8G8R8A8_UNorm = 58,
        B10G11R11_UFloatPack32 = 74,
        D16_UNorm = 90,
        D24_UNorm_S8_UInt = 92,
        D32_SFloat = 93,
        D32_SFloat_S8_UInt = 94
    }

    [Flags]
    public enum TextureCreationFlags
    {
        None = 0,
        MipChain = 1,
        Crunch = 64
    }
}
