using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The Unity layers the game's code checks against (defaults: the first user layers).
    /// </summary>
    [System.Serializable]
    public sealed class SettingsLayerConfig
    {
        public SingleUnityLayer character = new SingleUnityLayer { LayerIndex = 8 };
        public SingleUnityLayer characterGhost = new SingleUnityLayer { LayerIndex = 9 };
        public SingleUnityLayer fakeVehicle = new SingleUnityLayer { LayerIndex = 10 };
        public SingleUnityLayer fire = new SingleUnityLayer { LayerIndex = 11 };
        public SingleUnityLayer repairArea = new SingleUnityLayer { LayerIndex = 12 };
        public SingleUnityLayer weather = new SingleUnityLayer { LayerIndex = 13 };
    }
}
