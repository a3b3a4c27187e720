using UnityEngine;

namespace Alvitec
{
    /// <summary>
    /// One named parameter of an <see cref="FmodEvent"/>.
    /// </summary>
    [AddComponentMenu("Alvitec/Toolset/Fmod Event Parameter")]
    public sealed class FmodEventParameter : MonoBehaviour
    {
        [Tooltip("event of the parameter; empty: the FmodEvent on this game object")]
        [SerializeField] private FmodEvent source;
        [SerializeField] private string parameterName = string.Empty;

        public FmodEvent GetSource()
        {
            if (source == null)
            {
                source = GetComponent<FmodEvent>();
            }

            return source;
        }

        /// <summary>
        /// Sets the parameter on the event (now if it plays, and on its next Play).
        /// </summary>
        public void SetAndUpdateParameter(float value)
        {
            var fmodEvent = GetSource();

            if (fmodEvent != null)
            {
                fmodEvent.SetParameter(parameterName, value);
            }
        }
    }
}
