/*
 * One side's sail parts: big sail and cloth, the small sail with its root used while open,
 * rotation settings, animator.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class VehicleSailReferences
    {
        public Transform big;
        public Cloth bigCloth;

        public Transform small;
        public Transform smallRoot;
        public Vector3 smallRootBaseRotation;
        public float smallRotationMultiplier = 1;
        public Cloth smallCloth;

        public Animator animator;
    }
}
