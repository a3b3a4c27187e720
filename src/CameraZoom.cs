using UnityEngine;
using UnityEngine.Events;

#pragma warning disable 0649 // never assigned to, and will always have its default value null

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Zooms the camera into a given GameObject. This can be used for player intros or
    /// cut scenes to show the world from a different perspective.
    /// </summary>
    [AddComponentMenu("FarLoneSails/Control/Camera Zoom")]
    public sealed class CameraZoom
        : MonoBehaviour
    {
        [SerializeField]
        private bool playOnStart = false;

        [SerializeField]
        private bool jumpToTargetPos = false;

        [Header("Zoom Animation Settings")]
        [SerializeField]
        private Transform targetTransform = null;

        [SerializeField]
        [Toolset.CurveProperty]
        private AnimationCurve movementCurve = null;

        [SerializeField]
        [Toolset.CurveProperty]
        private AnimationCurve rotationCurve = null;

        [SerializeField]
        private float duration = 0f;

        [Header("Events")]
        [SerializeField]
        private UnityEvent onZoomIn = null;

        [SerializeField]
        private UnityEvent onFinishZoomIn = null;

        [SerializeField]
        private UnityEvent onZoomOut = null;

        [SerializeField]
        private bool switchBackToNormalCamera = true;

        private bool isActive = false;
        private float startedZoom = 0f;

        private Vector3 startPos = Vector3.zero;
        private Quaternion startRot;

        private Vector3 newPos;
        private Quaternion newRot;
        private bool isInTargetPos = false;

        /// <summary>
        /// Start zooming immediately on startup.
        /// </summary>
        private void Start()
        {
            if (playOnStart)
            {
                Activate();
            }
        }

        /// <summary>
        /// Zoom each physics step.
        /// </summary>
        private void FixedUpdate()
        {
            // With a duration of 0 the first step goes straight to the finish branch, so the
            // camera is never moved.
            if (isActive && !isInTargetPos)
            {
                // Currently zooming.
                if (Time.time < startedZoom + duration)
                {
                    if (!jumpToTargetPos)
                    {
                        // Fraction of the way from the start pose to the target. The target is
                        // re-read every step, so a moving target is followed. A progress of 0.25
                        // puts the camera a quarter of the way there.
                        newPos = startPos + ((targetTransform.position - startPos) * CalculateProgress(movementCurve));
                        newRot = Quaternion.Lerp(startRot, targetTransform.rotation, CalculateProgress(rotationCurve));
                    }
                    else
                    {
                        newPos = targetTransform.position;
                        newRot = targetTransform.rotation;
                    }

                    // Only the per-step move checks for a camera engine; Activate and Deactivate
                    // call it directly.
                    if (API.CameraEngine != null)
                    {
                        API.CameraEngine.GetTransform().SetPositionAndRotation(newPos, newRot);
                    }
                }
                else
                {
                    // Runs once per zoom, because isInTargetPos blocks later steps until
                    // Deactivate clears it.
                    onFinishZoomIn.Invoke();
                    isInTargetPos = true;
                    if (switchBackToNormalCamera)
                    {
                        Deactivate();
                    }
                }
            }
        }

        /// <summary>
        /// Calculate progress of current cutscene zoom animation.
        /// </summary>
        private float CalculateProgress(AnimationCurve curve)
        {
            // Elapsed time over duration picks the curve sample. For example, 1s into a 4s zoom
            // samples at 0.25. Clamping keeps the pose between start and target even if the curve
            // overshoots.
            return Mathf.Clamp01(curve.Evaluate((Time.time - startedZoom) / duration));
        }

        /// <summary>
        /// Start zooming the camera immediately.
        /// </summary>
        public void Activate()
        {
            isActive = true;
            startedZoom = Time.time;

            Transform zoomedTransform = API.CameraEngine.SetZoom(this, switchBackToNormalCamera);

            // The start pose comes from the transform returned by SetZoom, so the blend starts
            // where the camera is when the zoom takes over.
            startPos = zoomedTransform.position;
            startRot = zoomedTransform.rotation;

            onZoomIn.Invoke();
        }

        /// <summary>
        /// Stop the camera zoom.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            // Cleared so a later Activate animates again.
            isInTargetPos = false;

            API.CameraEngine.SetZoom(null, switchBackToNormalCamera);
            onZoomOut.Invoke();
        }

        /// <summary>
        /// Stop the camera zoom.
        /// </summary>
        public void Deactivate(bool switchback)
        {
            // Same as Deactivate(), but the caller chooses the switch-back flag instead of the
            // serialized setting.
            isActive = false;
            isInTargetPos = false;

            API.CameraEngine.SetZoom(null, switchback);
            onZoomOut.Invoke();
        }

        /// <summary>
        /// Returns if the camera is zoomed in.
        /// </summary>
        public bool IsActive()
        {
            return isActive;
        }

        /// <summary>
        /// Set if the camera should jump to the target pos or use the curve movement.
        /// </summary>
        /// <param name="state">Whether to use the target position.</param>
        public void SetJumpToTargetPos(bool state)
        {
            jumpToTargetPos = state;
        }
    }
}
