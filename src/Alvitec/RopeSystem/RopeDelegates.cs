/*
 * Declares the delegate types that rope events use for their listeners.
 */
using UnityEngine;

namespace Alvitec.RopeSystem
{
    // Events of the rope
    public delegate void OnRopePlanted(bool state);
    public delegate void OnRopePushBack(Vector3 force);
    public delegate void OnRopeBreak();
}
