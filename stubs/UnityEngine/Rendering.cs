// Stand-in for UnityEngine (rendering): renderers, camera, mesh, fonts, sorting layers hold their values and draw nothing,
// except that a camera with a target texture fills it with the bounds of the sprites it sees (ReadPixels reads them back).
// A camera's OnPreRender/OnPostRender messages run on Camera.Render() and once a frame after LateUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Renderer : Component
    {
        Material m_SharedMaterial;
        bool m_MaterialInstanced;
        MaterialPropertyBlock m_Block;
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public string sortingLayerName { get => SortingLayer.IDToName(sortingLayerID); set => sortingLayerID = SortingLayer.NameToID(value); }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public Material sharedMaterial { get => m_SharedMaterial; set { m_SharedMaterial = value; m_MaterialInstanced = false; } }
        public Material material
        {
            get
            {
                if (!m_MaterialInstanced)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" } : new Material(Shader.Find("Sprites/Default"));
                    m_MaterialInstanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_MaterialInstanced = true; }
        }
        public Material[] materials { get => new[] { material }; set => material = value.Length > 0 ? value[0] : null; }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.Clear(); if (m_Block != null) properties.CopyFrom(m_Block); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = new MaterialPropertyBlock(); if (properties != null) m_Block.CopyFrom(properties); }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = sprite.bounds;
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), 0f));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public bool isEmpty => m_Values.Count == 0;
        public void Clear() => m_Values.Clear();
        internal void CopyFrom(MaterialPropertyBlock other) { foreach (var p in other.m_Values) m_Values[p.Key] = p.Value; }
        T Get<T>(string name, T fallback) => m_Values.TryGetValue(name, out var v) && v is T t ? t : fallback;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public Color GetColor(string name) => Get(name, Color.clear);
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    public sealed class Mesh : Object
    {
        public Mesh() { name = ""; }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => vertices.Length;
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh mesh { get => m_Mesh ?? (m_Mesh = new Mesh()); set => m_Mesh = value; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var cam in EngineHost.Runtime.Cameras.ToArray())
                    if (cam.IsLive && cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }
        public static Camera current { get; private set; }
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var cam in EngineHost.Runtime.Cameras.ToArray()) if (cam.IsLive) list.Add(cam);
                return list.ToArray();
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);
        public float aspect { get => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set { } }

        // Orthographic projection looking along +z, no rotation: screen (0,0) is the lower left corner.
        float UnitsPerPixel => pixelHeight > 0 ? 2f * orthographicSize / pixelHeight : 0f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - pixelWidth / 2f) * u, c.y + (position.y - pixelHeight / 2f) * u, c.z + position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return u == 0f ? Vector3.zero : new Vector3((position.x - c.x) / u + pixelWidth / 2f, (position.y - c.y) / u + pixelHeight / 2f, position.z - c.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }

        public void Render()
        {
            current = this;
            foreach (var c in gameObject.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Messages.Call(mb, "OnPreRender");
            if (targetTexture != null) Draw(targetTexture);
            foreach (var c in gameObject.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Messages.Call(mb, "OnPostRender");
            current = null;
        }

        // Into a render texture each visible sprite is drawn as its bounds in its colour (the art is blank).
        void Draw(RenderTexture target)
        {
            target.Clear(backgroundColor);
            foreach (var sr in Object.FindObjectsOfType<SpriteRenderer>())
            {
                if (!sr.isVisible || sr.sprite == null) continue;
                Bounds b = sr.bounds;
                Vector3 min = WorldToScreenPoint(b.min), max = WorldToScreenPoint(b.max);
                target.Fill((int)Math.Floor(min.x), (int)Math.Floor(min.y), (int)Math.Ceiling(max.x), (int)Math.Ceiling(max.y), sr.color);
            }
        }

        internal bool IsLive => m_Enabled && !m_Destroyed && m_GameObject.IsLiveInScene;

        internal static void RenderAll()
        {
            foreach (var cam in allCameras) if (cam.IsLive) cam.Render();
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    // Legacy screen text.
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public int fontSize => 16;
        public bool dynamic => true;
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    // Sorting layers are named by the files; each name gets an id the first time it is used ("Default" is 0).
    public struct SortingLayer
    {
        static readonly List<string> s_Names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int i = s_Names.IndexOf(name);
            if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
            return i;
        }
        public static string IDToName(int id) => id >= 0 && id < s_Names.Count ? s_Names[id] : "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    // Immediate-mode GUI: nothing is shown, no button is ever pressed.
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static bool Button(Rect position, string text) => false;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

}
