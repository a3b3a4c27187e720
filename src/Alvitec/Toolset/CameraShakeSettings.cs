using System;
using UnityEngine;

namespace Alvitec
{
    /// <summary>
    /// Settings of one camera shake; Apply() shakes the main camera.
    /// </summary>
    [Serializable]
    public class CameraShakeSettings
    {
        [Tooltip("length of the shake in seconds")]
        public float duration = 0.3f;
        [Tooltip("largest offset of the camera in units; fades out over the duration")]
        public float magnitude = 0.1f;

        /// <summary>
        /// Shakes the main camera; a stronger running shake is kept.
        /// </summary>
        public void Apply()
        {
            CameraShake.Shake(duration, magnitude);
        }
    }

    /// <summary>
    /// Moves the main camera by a random offset each frame while a shake lasts (made on demand by <see cref="CameraShakeSettings"/>).
    /// </summary>
    public sealed class CameraShake : MonoBehaviour
    {
        private static CameraShake instance;

        private Transform target;
        private float duration;
        private float remaining;
        private float magnitude;
        private Vector3 offset;
        private Vector3 lastPosition;

        public static void Shake(float duration, float magnitude)
        {
            var camera = Camera.main;
            if (duration <= 0f || magnitude <= 0f || camera == null)
            {
                return;
            }

            if (instance == null)
            {
                instance = new GameObject("CameraShake").AddComponent<CameraShake>();
            }

            instance.Add(camera.transform, duration, magnitude);
        }

        private void Add(Transform camera, float duration, float magnitude)
        {
            if (target != camera)
            {
                target = camera;
                offset = Vector3.zero;
                lastPosition = camera.localPosition;
                remaining = 0f;
            }

            if (remaining <= 0f || this.magnitude * remaining / this.duration <= magnitude)
            {
                this.duration = duration;
                this.magnitude = magnitude;
                remaining = duration;
            }
        }

        private void LateUpdate()
        {
            if (target == null)
            {
                return;
            }

            // take back the last offset, unless something else has moved the camera since
            Vector3 basePosition = target.localPosition == lastPosition ? target.localPosition - offset : target.localPosition;

            if (remaining > 0f)
            {
                remaining -= Time.deltaTime;
                float strength = magnitude * Mathf.Clamp01(remaining / duration);
                offset = new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength), 0f);
            }
            else
            {
                offset = Vector3.zero;
            }

            target.localPosition = basePosition + offset;
            lastPosition = target.localPosition;

            if (remaining <= 0f)
            {
                target = null;
            }
        }
    }
}
