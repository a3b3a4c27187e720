using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Moves the game camera: it follows the vehicle's pivot (or the character when the vehicle is not in focus),
    /// zooms in and out with the player's zoom controls, hands itself over to a CameraZoom, and applies the brightness.
    /// </summary>
    public sealed class CameraEngine : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private Transform cameraTransform = null;
        [SerializeField]
        private GlobalFogOptimized globalFog = null;

        [Header("Follow")]
        [SerializeField]
        private bool vehicleFocus = true;
        [SerializeField]
        private Transform vehiclePivot = null;
        [SerializeField]
        private Vector3 vehicleOffset = new Vector3(0f, 3f, -25f);
        [SerializeField]
        private Vector3 characterOffset = new Vector3(0f, 2f, -15f);
        [SerializeField]
        private float followSpeed = 3f;

        [Header("Player Zoom")]
        [SerializeField]
        private float zoomInFactor = 0.6f;
        [SerializeField]
        private float zoomOutFactor = 1.6f;
        [SerializeField]
        private float zoomSpeed = 2f;

        private CameraZoom currentZoom;
        private bool holdPosition = false;
        private bool hasTarget = false;
        private float zoomFactor = 1f;
        private Vector3 velocity;
        private Vector3 lastPosition;

        private void Awake()
        {
            if (cameraTransform == null)
            {
                cameraTransform = transform;
            }
            lastPosition = cameraTransform.position;
        }

        private void Start()
        {
            SetBrightness(API.Settings.GetGeneralConfig().GetBrightness());
        }

        private void LateUpdate()
        {
            float dt = Time.deltaTime;

            if (currentZoom == null && !holdPosition)
            {
                Vector3 offset;
                Transform target = GetFollowTarget(out offset);
                if (target != null)
                {
                    float wanted = InputHandler.GetControls().ZoomOut.IsPressed ? zoomOutFactor
                        : InputHandler.GetControls().ZoomIn.IsPressed ? zoomInFactor : 1f;
                    zoomFactor = Mathf.MoveTowards(zoomFactor, wanted, zoomSpeed * dt);
                    offset.z *= zoomFactor;

                    Vector3 wantedPosition = target.position + offset;
                    cameraTransform.position = hasTarget
                        ? Vector3.Lerp(cameraTransform.position, wantedPosition, 1f - Mathf.Exp(-followSpeed * dt))
                        : wantedPosition;
                }
                hasTarget = target != null;
            }

            velocity = dt > 0f ? (cameraTransform.position - lastPosition) / dt : Vector3.zero;
            lastPosition = cameraTransform.position;
        }

        private Transform GetFollowTarget(out Vector3 offset)
        {
            if (vehicleFocus)
            {
                if (vehiclePivot == null && API.Vehicle != null)
                {
                    vehiclePivot = API.Vehicle.GetPivot();
                }
                offset = vehicleOffset;
                return vehiclePivot;
            }

            offset = characterOffset;
            return API.Character != null ? API.Character.transform : null;
        }

        public Transform GetTransform()
        {
            return cameraTransform != null ? cameraTransform : transform;
        }

        /// <summary>
        /// Hands the camera to a CameraZoom (which moves it), or takes it back with null:
        /// then the camera follows again if switchBack is set, else it stays where the zoom left it.
        /// Returns the camera transform.
        /// </summary>
        public Transform SetZoom(CameraZoom zoom, bool switchBack)
        {
            currentZoom = zoom;
            holdPosition = zoom == null && !switchBack;
            return GetTransform();
        }

        public bool IsVehiclePivotActive()
        {
            return vehicleFocus;
        }

        /// <summary>
        /// Focuses the vehicle's own pivot.
        /// </summary>
        public void SetVehiclePivot()
        {
            SetVehiclePivot(API.Vehicle.GetPivot());
        }

        /// <summary>
        /// Focuses the given vehicle pivot; null follows the character instead.
        /// </summary>
        public void SetVehiclePivot(Transform pivot)
        {
            vehiclePivot = pivot;
            vehicleFocus = pivot != null;
        }

        public Vector3 GetVelocity()
        {
            return velocity;
        }

        public GlobalFogOptimized GetGlobalFog()
        {
            return globalFog;
        }

        /// <summary>
        /// Applies the brightness setting (0..1, 0.5 neutral) to the ambient light intensity.
        /// </summary>
        public void SetBrightness(float value)
        {
            RenderSettings.ambientIntensity = Mathf.Clamp01(value) * 2f;
        }
    }
}
