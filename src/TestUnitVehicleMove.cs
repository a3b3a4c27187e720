using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Using MonoBehaviour because this class should only function during development
    /// Moves the vehicle at start. Placed onto Rigidbody gameObject.
    /// </summary>
    public sealed class TestUnitVehicleMove : MonoBehaviour
    {
        [SerializeField]
        public float moveSpeed = 0.5f;

        private void Start()
        {
            // Keeps the simulation running when the window loses focus, so the test movement
            // continues.
            Application.runInBackground = true;
        }

        private void FixedUpdate()
        {
            // Moves the vehicle every physics step once it is ready. Nothing moves before that.
            if (API.Vehicle != null && API.Vehicle.IsReady())
            {
                // Move without animation
                API.Vehicle.modules.motor.Move(moveSpeed, false, null);
            }
        }
    }
}
