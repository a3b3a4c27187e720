// Stand-in for the GOG Galaxy Unity sample's GogGalaxyManager component: starts the (stand-in) Galaxy SDK.
using Galaxy.Api;
using UnityEngine;

public class GogGalaxyManager : MonoBehaviour
{
    public string clientID = string.Empty;
    public string clientSecret = string.Empty;

    public void Init()
    {
        GalaxyInstance.Init(new InitParams(clientID, clientSecret));
    }

    private void Update()
    {
        if (GalaxyInstance.Initialized) GalaxyInstance.ProcessData();
    }

    private void OnDestroy()
    {
        GalaxyInstance.Shutdown();
    }
}
