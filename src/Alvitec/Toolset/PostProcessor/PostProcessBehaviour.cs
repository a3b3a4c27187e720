using UnityEngine;

namespace Alvitec.Toolset.PostProcessor
{
    /// <summary>
    /// Behaviour that prepares its serialized fields once when its scene is built
    /// (Unity's build ran this step; the host runs OnPostProcess after building a scene).
    /// </summary>
    public abstract class PostProcessBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Called once after the scene is built, before it runs.
        /// </summary>
        public virtual void OnPostProcess()
        {
        }
    }
}
