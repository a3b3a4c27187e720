// Stand-in for the Standard Assets image effect GlobalFogOptimized (UnityStandardAssets.ImageEffects): keeps its fog values.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFogOptimized : MonoBehaviour
    {
        public bool heightFog = true;
        public float height = 1.0f;
        public float heightDensity = 2.0f;
        public float startDistance = 0.0f;
    }
}
