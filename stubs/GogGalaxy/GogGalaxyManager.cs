// Stand-in for the GOG Galaxy Unity sample's GogGalaxyManager component: starts the (stand-in) Galaxy SDK.
using Galaxy.Api;
using UnityEngine;

public class GogGalaxyManager : MonoBehaviour
{
    public void Init()
    {
        GalaxyInstance.Init();
    }

    private void OnDestroy()
    {
        GalaxyInstance.Shutdown();
    }
}
