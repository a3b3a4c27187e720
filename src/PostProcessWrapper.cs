/*
 * Exposes the post-process layer's anti-aliasing mode to other code and adds a Shift+Y hotkey that
 * toggles it.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Alvitec.FarLoneSails
{
    public class PostProcessWrapper : MonoBehaviour
    {
        [SerializeField]
        private PostProcessLayer postProcessLayer;

        public void SetAntiAliasingMode(int mode)
        {
            // The int is cast to the Antialiasing enum without a range check, so callers must pass
            // a valid enum value.
            postProcessLayer.antialiasingMode = (PostProcessLayer.Antialiasing)mode;
        }

        private void Update()
        {
            if (UnityEngine.Input.GetKey(KeyCode.LeftShift) && UnityEngine.Input.GetKeyDown(KeyCode.Y))
            {
                // Any mode other than TAA, including none, switches to TAA, and TAA switches to
                // SMAA.
                if (postProcessLayer.antialiasingMode == PostProcessLayer.Antialiasing.TemporalAntialiasing)
                {
                    postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                }
                else
                {
                    postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
                }
            }
        }
    }
}
