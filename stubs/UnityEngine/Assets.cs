// Stand-in for UnityEngine (assets and render/audio/animation components): they hold what is set on them and draw or play nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps a real pixel array, sized by its constructor or a PNG header. GetPixels,
    /// SetPixels and ReadPixels index that array by row, with y = 0 first. EncodeToPNG writes it
    /// out as an RGBA PNG from the top row down, using its own chunk and CRC code.
    /// </summary>
    public class Texture : Object
    {
        internal int w;
        internal int h;

        public virtual int width => w;
        public virtual int height => h;
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;
        private byte[] imageData;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        private void Resize(int width, int height)
        {
            w = Math.Max(0, width);
            h = Math.Max(0, height);
            pixels = new Color[w * h];
        }

        // Keeps the bytes; a PNG's size is read from its header (no decoding, pixels stay blank).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            imageData = data;
            // Any non-empty data is accepted and kept, and a JPEG or any other format leaves the
            // size unchanged. Unity decodes both PNG and JPEG and returns false for data it cannot
            // read.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                Resize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
            }
            return true;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = pixels[(y + j) * w + x + i];
                }
            }
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
                }
            }
            imageData = null;
        }

        // Nothing is rendered, so the area read from the active render target is blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int bw = Math.Min((int)source.width, w - destX);
            int bh = Math.Min((int)source.height, h - destY);
            for (int j = 0; j < bh; j++)
            {
                for (int i = 0; i < bw; i++)
                {
                    pixels[(destY + j) * w + destX + i] = Color.clear;
                }
            }
            imageData = null;
        }

        /// <summary>
        /// In Unity, Apply uploads pixel changes to the GPU. Here the pixel array is the only copy,
        /// so nothing needs to happen.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            using MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                for (int row = h - 1; row >= 0; row--)
                {
                    z.WriteByte(0);
                    for (int i = 0; i < w; i++)
                    {
                        Color c = pixels[row * w + i];
                        z.WriteByte(ToByte(c.r));
                        z.WriteByte(ToByte(c.g));
                        z.WriteByte(ToByte(c.b));
                        z.WriteByte(ToByte(c.a));
                    }
                }
            }
            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] ihdr = new byte[13];
            WriteBigEndian(ihdr, 0, w);
            WriteBigEndian(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        private static int ReadBigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        private static void WriteBigEndian(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24);
            b[i + 1] = (byte)(v >> 16);
            b[i + 2] = (byte)(v >> 8);
            b[i + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++)
            {
                crc = Crc(crc, head[i]);
            }
            foreach (byte b in data)
            {
                crc = Crc(crc, b);
            }
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, (int)(crc ^ 0xFFFFFFFF));
            s.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        // pivot is normalized (0..1); Sprite.pivot reports it in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            floats.Clear();
            colors.Clear();
            foreach (KeyValuePair<string, float> kv in other.floats)
            {
                floats[kv.Key] = kv.Value;
            }
            foreach (KeyValuePair<string, Color> kv in other.colors)
            {
                colors[kv.Key] = kv.Value;
            }
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
        {
        }
    }

    public class Renderer : Component
    {
        private Material instanceMaterial;
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // As in Unity, a renderer always has a material to read.
        public Material material
        {
            // This is a blank new Material, whereas Unity returns an instance copied from the
            // renderer's shared material.
            get => instanceMaterial ??= new Material();
            set => instanceMaterial = value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.CopyFrom(block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                block.floats.Clear();
                block.colors.Clear();
                return;
            }
            block.CopyFrom(properties);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public sealed class AnimationClip : Object
    {
        // Host-facing: Unity reads this from the clip asset.
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        // Host-facing: Unity reads these from the controller asset.
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // No animation runs: playing a state changes nothing the game reads.
        public void Play(string stateName)
        {
        }

        public void Play(string stateName, int layer)
        {
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }

        public int GetLayerIndex(string layerName)
        {
            // Only the name "Base Layer" is known, at index 0. Unity looks the name up among the
            // controller's layers.
            return layerName == "Base Layer" ? 0 : -1;
        }

        public void StopPlayback()
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Clear()
        {
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>
        /// Stored as given, whereas Unity clamps volume to the range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1f;
    }

    public sealed class Font : Object
    {
        private readonly HashSet<char> characters;

        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        // Host-facing: a font covering exactly these characters. Without a set, printable ASCII is covered.
        public Font(string name, IEnumerable<char> characters)
        {
            this.name = name;
            this.characters = new HashSet<char>(characters);
        }

        public bool HasCharacter(char c)
        {
            return characters != null ? characters.Contains(c) : c >= ' ' && c <= '~';
        }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset()
        {
            text = "";
        }

        public TextAsset(string text)
        {
            this.text = text ?? "";
        }

        public string text { get; }
    }

    // Never reaches the network: done at once, with an error.
    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
        }

        public string url { get; }
        public bool isDone => true;
        public string error => "No network in the stand-in player";

        /// <summary>
        /// Leaves the texture unchanged, since no image ever arrives.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
        }

        public void Dispose()
        {
        }
    }
}
