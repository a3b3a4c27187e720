// Stand-in for Steamworks.NET's SteamManager component: Initialized once its Awake ran, until it is destroyed.
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    static SteamManager() { EngineLoop.Resetting += () => s_instance = null; }

    public static bool Initialized { get { return s_instance != null && s_instance.m_bInitialized; } }

    private void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        m_bInitialized = true;
    }

    private void OnDestroy()
    {
        if (s_instance == this) s_instance = null;
    }
}
