// Stand-in for Unity's textures and Resources: Texture2D and RenderTexture keep real pixels (row 0 at the
// bottom, as in Unity), ImageConversion writes a real PNG; Resources.Load of art, which is not in this project,
// returns a blank placeholder texture, and of a prefab of the Resources folder the prefab built from its layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        internal Color[] pixels;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        static Texture2D white;
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4);
                    for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = Color.white;
                }
                return white;
            }
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        /// <summary>A block of the pixels, rows from the bottom.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }

        /// <summary>Copies a block of RenderTexture.active into this texture at x, y.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < rt.width && sy < rt.height && dx < width && dy < height)
                        pixels[dy * width + dx] = rt.pixels[sy * rt.width + sx];
                }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        RenderTexture(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height); }
        public static void ReleaseTemporary(RenderTexture temp) { }

        public void Fill(Color c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }

        /// <summary>Paints a rectangle of pixels (x0, y0 inclusive, x1, y1 exclusive), blending by alpha; each
        /// pixel's colour comes from its position inside the rectangle (u, v in 0..1).</summary>
        public void FillRect(int x0, int y0, int x1, int y1, Func<float, float, Color> colour)
        {
            for (int y = Math.Max(0, y0); y < Math.Min(height, y1); y++)
                for (int x = Math.Max(0, x0); x < Math.Min(width, x1); x++)
                {
                    Color c = colour((x - x0 + 0.5f) / (x1 - x0), (y - y0 + 0.5f) / (y1 - y0));
                    Color d = pixels[y * width + x];
                    pixels[y * width + x] = new Color(d.r + (c.r - d.r) * c.a, d.g + (c.g - d.g) * c.a, d.b + (c.b - d.b) * c.a, 1f);
                }
        }
    }

    public static class ImageConversion
    {
        /// <summary>A real PNG (8-bit RGBA) of the texture, top row first.</summary>
        public static byte[] EncodeToPNG(Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            byte[] raw = new byte[h * (w * 4 + 1)];
            for (int row = 0; row < h; row++)
            {
                int o = row * (w * 4 + 1);
                for (int x = 0; x < w; x++)
                {
                    Color c = tex.pixels[(h - 1 - row) * w + x];
                    raw[o + 1 + x * 4] = Byte(c.r);
                    raw[o + 2 + x * 4] = Byte(c.g);
                    raw[o + 3 + x * 4] = Byte(c.b);
                    raw[o + 4 + x * 4] = Byte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, w);
            BigEndian(ihdr, 4, h);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 6;   // RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte Byte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // the game pictures that the scripts cut into pieces by their size are 1024×1024
        static readonly string[] large = { "texture/game/pingtu/", "texture/game/xuanzhuan/" };

        /// <summary>Not a Unity member: builds the prefab of the Resources folder at a path from its layout file,
        /// or gives null when there is none; the Player sets it (the layout loader is the PoolManager stand-in's).</summary>
        public static Func<string, GameObject> PrefabBuilder;

        /// <summary>A prefab of the project's Resources folder, else (the project's art is not here) a blank
        /// (transparent) 512×512 placeholder texture of that name (1024×1024 for the large pictures); the same one
        /// for the same path, as Unity gives the same asset.</summary>
        public static Object Load(string path)
        {
            Object o;
            if (!loaded.TryGetValue(path, out o))
            {
                o = PrefabBuilder != null ? PrefabBuilder(path) : null;
                if (o == null)
                {
                    int size = Array.Exists(large, path.StartsWith) ? 1024 : 512;
                    o = new Texture2D(size, size);
                    o.name = path;
                }
                loaded[path] = o;
            }
            return o;
        }

        // the placeholders take no memory worth freeing: they are kept
        public static void UnloadUnusedAssets() { }

        /// <summary>A folder of art: one blank placeholder.</summary>
        public static Object[] LoadAll(string path) { return new[] { Load(path + "placeholder") }; }
    }
}
