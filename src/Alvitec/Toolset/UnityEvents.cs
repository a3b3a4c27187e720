using System;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Serializable event with a float argument.
    /// </summary>
    [Serializable]
    public class UnityEventFloat : UnityEvent<float>
    {
    }

    /// <summary>
    /// Serializable event with a Vector3 argument.
    /// </summary>
    [Serializable]
    public class UnityEventVector3 : UnityEvent<Vector3>
    {
    }
}
