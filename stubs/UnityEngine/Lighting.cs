// Stand-in for the Unity engine: Light, Camera, RenderSettings, QualitySettings (plain: they keep the values set on them).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only Directional and Point exist here; Unity's LightType also has Spot and area types.
    /// </summary>
    public enum LightType { Directional = 1, Point = 2 }
    public enum LightShadows { None = 0, Hard = 1 }
    public enum LightmapBakeType { Realtime = 4 }
    public enum FogMode { Linear = 1, ExponentialSquared = 3 }

    [Serializable]
    public struct LightBakingOutput
    {
        public LightmapBakeType lightmapBakeType;
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public int cullingMask { get; set; } = -1;
        public LightBakingOutput bakingOutput { get; set; } = new LightBakingOutput { lightmapBakeType = LightmapBakeType.Realtime };
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
    }

    public static class RenderSettings
    {
        static RenderSettings() { EngineLoop.Resetting += Reset; Reset(); }

        static void Reset()
        {
            ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
            ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
            ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
            ambientIntensity = 1f;
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogMode = FogMode.ExponentialSquared;
            fogDensity = 0.01f;
        }

        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
    }

    public static class QualitySettings
    {
        static int s_Level;
        static QualitySettings() { EngineLoop.Resetting += Reset; Reset(); }

        static void Reset()
        {
            s_Level = HighestLevel;
            vSyncCount = 1;
        }

        // The game's quality levels (SettingsQualityMode): 0 Low, 1 Medium, 2 High.
        const int HighestLevel = 2;
        public static int GetQualityLevel() => s_Level;
        /// <summary>
        /// Three levels are fixed here, and indexes outside 0 to 2 are clamped; in Unity the level
        /// count comes from the project's quality settings.
        /// </summary>
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, HighestLevel);

        public static int vSyncCount { get; set; }
    }
}
