/*
 * Keeps a duplicate of a vehicle part's case on its own layer and moves that duplicate to follow
 * the original body. VisualTransform stores a transform together with the local position captured
 * when it was built, so each SetOffset places the transform relative to that start.
 * VehiclePartCopy.Create clones originalCase under copyRoot, sets the clone's layer, enables its
 * platform effectors, and stores the original's transform and Rigidbody. PhysicUpdate then moves
 * the stored state forward one step and places copyRoot ahead of the original by its velocity
 * times the fixed step. Create must run before PhysicUpdate, because PhysicUpdate reads the
 * references that Create sets.
 */
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public class VisualTransform
    {
        private Transform transform;
        private Vector3 startPos;

        /// <summary>
        /// The start position is taken once, here; later SetOffset calls move the transform but
        /// never change it.
        /// </summary>
        public VisualTransform(Transform transform)
        {
            SetTransform(transform);
            SetLocalStartPos(transform.localPosition);
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public void SetTransform(Transform transform)
        {
            this.transform = transform;
        }

        public Vector3 GetLocalStartPos()
        {
            return startPos;
        }

        public void SetLocalStartPos(Vector3 startPos)
        {
            this.startPos = startPos;
        }

        /// <summary>
        /// The offset is measured from the stored start, not added to the current position. With
        /// start (0,1,0) and offset (0.5,0,0) the result is (0.5,1,0) no matter how often it is
        /// called.
        /// </summary>
        public void SetOffset(Vector3 offset)
        {
            transform.localPosition = startPos + offset;
        }
    }

    [System.Serializable]
    public sealed class VehiclePartCopy
    {
        public GameObject copyRoot;
        public GameObject originalCase;
        public SingleUnityLayer copyLayer;

        [HideInInspector]
        public GameObject copyCase;
        [HideInInspector]
        public GameObject copyModules;
        
        private Transform _fake;
        private Transform _original;
        private Rigidbody _originalRb;

        private Vector3 currentPosState;
        private Vector3 previousPosState;
        private Vector3 lerpPosState;

        private Quaternion currentRotState;
        private Quaternion previousRotState;
        private Quaternion lerpRotState;

        private Vector3 currentVelocityState;
        private Vector3 previousVelocityState;
        private Vector3 lerpVelocityState;

        private PlatformEffector[] platformEffectors;

        public void Create(GameObject root)
        {
            // Root and copyRoot stay inactive while the clone is built and positioned, and both
            // are re-enabled at the end, root first.
            root.SetActive(false);

            copyRoot.SetActive(false);
            copyRoot.transform.position = root.transform.position;
            copyRoot.transform.rotation = root.transform.rotation;

            // The clone is created at the original case's world pose; SetParent below keeps that
            // world pose by default.
            copyCase = Object.Instantiate(originalCase, originalCase.transform.position, originalCase.transform.rotation);
            copyCase.transform.SetLayer(copyLayer.LayerIndex);
            copyCase.name = "Case";
            copyCase.transform.SetParent(copyRoot.transform);

            platformEffectors = copyCase.GetComponentsInChildren<PlatformEffector>();

            for (int i = 0; i < platformEffectors.Length; ++i)
            {
                platformEffectors[i].SetActive(true);
            }

            _fake = copyRoot.GetComponent<Transform>();
            _original = root.GetComponent<Transform>();
            _originalRb = root.GetComponent<Rigidbody>();
            // Seeding the current state here means the first PhysicUpdate shifts a real pose and
            // velocity into the previous state, not zero values.
            SetCurrentState();

            root.SetActive(true);
            copyRoot.SetActive(true);
        }

        private void SetCurrentState()
        {
            currentPosState = _original.position;
            currentRotState = _original.rotation;

            currentVelocityState = _originalRb.velocity;
        }

        private void SetPreviousState()
        {
            previousPosState = currentPosState;
            previousRotState = currentRotState;
            previousVelocityState = currentVelocityState;
        }

        /// <summary>
        /// The fraction measures how far the frame time is into the current fixed step. For
        /// example, time 1.03, fixedTime 1.02 and step 0.02 give 0.5, which blends halfway between
        /// the previous and current states.
        /// </summary>
        private void Interpolate()
        {
            float fraction = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;

            lerpPosState = Vector3.Lerp(previousPosState, currentPosState, fraction);
            lerpRotState = Quaternion.Lerp(previousRotState, currentRotState, fraction);

            lerpVelocityState = Vector3.Lerp(previousVelocityState, currentVelocityState, fraction);


            lerpPosState += lerpVelocityState * Time.fixedDeltaTime;
            lerpRotState *= Quaternion.Euler(lerpVelocityState * Time.fixedDeltaTime);


            _fake.SetPositionAndRotation(lerpPosState, lerpRotState);
        }

        /// <summary>
        /// Shifts current into previous, reads the original's new pose and velocity, and blends the
        /// two velocities by the same fraction as Interpolate.
        /// </summary>
        public void PhysicUpdate()
        {
            SetPreviousState();
            SetCurrentState();

            float fraction = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;

            lerpVelocityState = Vector3.Lerp(previousVelocityState, currentVelocityState, fraction);

            // The copy is placed ahead of the original's actual position by one fixed step of the
            // blended velocity. For example, a velocity of (10,0,0) with a 0.02 step puts it 0.2
            // further along x.
            lerpPosState = _original.position + (lerpVelocityState * Time.fixedDeltaTime);
            lerpRotState = _original.rotation * Quaternion.Euler(lerpVelocityState * Time.fixedDeltaTime);


            _fake.SetPositionAndRotation(lerpPosState, lerpRotState);
        }

        public void Update()
        {
        }
    }
}
