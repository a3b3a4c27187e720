// Stand-in for the Unity engine: renderers, materials, shaders, textures, sprites, meshes (plain: they keep the values set on them; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only Off and On exist here; Unity's enum also has TwoSided and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    public sealed class ShaderVariantCollection : Object
    {
        public ShaderVariantCollection() { }
        /// <summary>
        /// Does nothing here; in Unity it compiles the collection's shader variants.
        /// </summary>
        public void WarmUp() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        /// <summary>
        /// Internal here, while Unity's Material has public constructors taking a Shader or another
        /// Material.
        /// </summary>
        internal Material() { m_Colors["_Color"] = Color.white; }
        internal Material(Material source)
        {
            name = source.name;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color v) ? v : default;
        // nothing is drawn: textures and their offsets are not kept
        public void SetTexture(string name, Texture value) { }
        public void SetTextureOffset(string name, Vector2 value) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Nothing is drawn: the image is not decoded and the texture keeps its size.
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored here; a Unity sprite shows only that region of the
        /// texture, placed around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture != null ? texture.name : "" };
    }

    public class Renderer : Component
    {
        Material m_Shared;
        [NonSerialized] bool m_Instanced;
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        // A renderer of a built scene always has a material: a default one is made when none was set.
        public Material sharedMaterial
        {
            get => m_Shared ?? (m_Shared = new Material { name = "Default-Material" });
            set { m_Shared = value; m_Instanced = false; }
        }
        // Unity: the first access to material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_Instanced) { m_Shared = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; m_Instanced = true; }
                return m_Shared;
            }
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
        /// <summary>
        /// These draw nothing here; in Unity they draw wire shapes in the editor.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
