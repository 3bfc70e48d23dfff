// Stand-in for Unity's Texture and Texture2D (UnityEngine): a size, sampling settings and (for Texture2D) the raw
// bytes the game loads into it; nothing is uploaded or drawn. A blank placeholder texture is 4x4.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RFloat = 18, RGBAFloat = 20, R8 = 63 }

    public class Texture : Object
    {
        protected int m_Width = 4, m_Height = 4;
        public int width => m_Width;
        public int height => m_Height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        byte[] m_Raw;

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        // Blank placeholder texture (what Resources hands out for a missing path).
        Texture2D() { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            format = textureFormat;
        }

        public void LoadRawTextureData(byte[] data) { m_Raw = (byte[])data.Clone(); }
        public void Apply() { }
    }
}
