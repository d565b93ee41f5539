// Stand-in for UnityEngine (engine core): asset types held as data — Sprite, Texture, Texture2D, RenderTexture, Material, Shader, TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }


        void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public Color32[] GetPixels32() { var r = new Color32[m_Pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i]; return r; }
        // Reads the active render texture (what a camera drew into it, see Camera.Render); transparent without one.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture target = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, target != null ? target.GetPixel((int)source.x + x, (int)source.y + y) : Color.clear);
        }
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        // Images are not decoded here: the texture keeps its size.
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
    }

    public class RenderTexture : Texture
    {
        Color[] m_Pixels;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }

        internal Color GetPixel(int x, int y) => m_Pixels != null && x >= 0 && y >= 0 && x < width && y < height ? m_Pixels[y * width + x] : Color.clear;
        internal void Clear(Color color) { m_Pixels = new Color[Math.Max(0, width * height)]; for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = color; }
        internal void Fill(int x0, int y0, int x1, int y1, Color color)
        {
            for (int y = Math.Max(0, y0); y < Math.Min(height, y1); y++)
                for (int x = Math.Max(0, x0); x < Math.Min(width, x1); x++) m_Pixels[y * width + x] = color;
        }
    }

    public sealed class Sprite : Object
    {
        public Sprite() { texture = new Texture2D(1, 1); rect = new Rect(0f, 0f, 1f, 1f); pivot = new Vector2(0.5f, 0.5f); pixelsPerUnit = 100f; }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border => Vector4.zero;
        // Texture coordinates of the sprite's four corners (a quad over its rect).
        public Vector2[] uv
        {
            get
            {
                float w = texture != null && texture.width > 0 ? texture.width : 1f, h = texture != null && texture.height > 0 ? texture.height : 1f;
                float x0 = rect.xMin / w, x1 = rect.xMax / w, y0 = rect.yMin / h, y1 = rect.yMax / h;
                return new[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x0, y0), new Vector2(x1, y0) };
            }
        }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        // pivot is given relative (0..1) and kept in pixels, as Sprite.pivot reports it
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
        public bool isSupported => true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            m_Props = new Dictionary<string, object>(source.m_Props);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST_Offset", Vector2.zero); set => m_Props["_MainTex_ST_Offset"] = value; }

        T Get<T>(string key, T fallback) => m_Props.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public void SetFloat(string name, float value) => m_Props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public class ScriptableObject : Object { }
}
