// Stand-in for the Unity engine: renderers, materials, shaders, textures, sprites, meshes (plain: they keep the values set on them; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    // Shader property names <-> ids.
    internal static class ShaderProperties
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        internal static int Id(string name)
        {
            name = name ?? "";
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
                return id;
            }
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader(string name) { this.name = name; }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!s_Shaders.TryGetValue(name, out Shader s) || !s) { s = new Shader(name); s_Shaders[name] = s; }
            return s;
        }
    }

    public sealed class ShaderVariantCollection : Object
    {
        public ShaderVariantCollection() { }
        public void WarmUp() { }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        readonly Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        readonly Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; m_Colors[ShaderProperties.Id("_Color")] = Color.white; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string name, float value) => SetFloat(ShaderProperties.Id(name), value);
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(string name) => GetFloat(ShaderProperties.Id(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetColor(string name, Color value) => SetColor(ShaderProperties.Id(name), value);
        public void SetColor(int id, Color value) => m_Colors[id] = value;
        public Color GetColor(string name) => GetColor(ShaderProperties.Id(name));
        public Color GetColor(int id) => m_Colors.TryGetValue(id, out Color v) ? v : (m_Vectors.TryGetValue(id, out Vector4 w) ? (Color)w : default);
        public void SetTexture(string name, Texture value) => SetTexture(ShaderProperties.Id(name), value);
        public void SetTexture(int id, Texture value) => m_Textures[id] = value;
        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(ShaderProperties.Id(name), value);
        public void SetTextureOffset(int id, Vector2 value) => m_Offsets[id] = value;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in mat.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in mat.m_Vectors) m_Vectors[p.Key] = p.Value;
            foreach (var p in mat.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in mat.m_Offsets) m_Offsets[p.Key] = p.Value;
        }
    }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Resize(width, height); }

        public bool Resize(int width, int height) { m_Width = Math.Max(0, width); m_Height = Math.Max(0, height); return true; }

        // Reads the image size from a PNG or JPEG header; pixels are not decoded (nothing is drawn).
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            int w, h;
            if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                w = h = 0;
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
                if (w == 0 || h == 0) return false;
            }
            else return false;
            if (w <= 0 || h <= 0) return false;
            Resize(w, h);
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, name = texture != null ? texture.name : "" };
    }

    public class Renderer : Component
    {
        Material[] m_Shared;
        [NonSerialized] bool m_Instanced;
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        // A renderer of a built scene always has a material: a default one is made when none was set.
        Material[] Shared()
        {
            if (m_Shared == null) m_Shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
            return m_Shared;
        }

        public Material sharedMaterial
        {
            get { Material[] s = Shared(); return s.Length > 0 ? s[0] : null; }
            set { Material[] s = Shared(); if (s.Length == 0) m_Shared = new[] { value }; else s[0] = value; m_Instanced = false; }
        }
        // Unity: the first access to material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { Instance(); Material[] s = Shared(); return s.Length > 0 ? s[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            Material[] s = Shared();
            for (int i = 0; i < s.Length; i++)
                if (s[i] != null) s[i] = new Material(s[i]) { name = s[i].name + " (Instance)" };
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public int positionCount
        {
            get => m_Positions.Length;
            set { int n = Math.Max(0, value); var a = new Vector3[n]; Array.Copy(m_Positions, a, Math.Min(n, m_Positions.Length)); m_Positions = a; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds!");
            m_Positions[index] = position;
        }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i]; }
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
