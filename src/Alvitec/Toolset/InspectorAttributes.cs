using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Shows a serialized field read-only in the inspector.
    /// </summary>
    public sealed class ShowOnlyAttribute : PropertyAttribute
    {
    }

    /// <summary>
    /// Draws an animation curve field with a bigger curve preview in the inspector.
    /// </summary>
    public sealed class CurvePropertyAttribute : PropertyAttribute
    {
    }

    /// <summary>
    /// Draws a Vector2 field as a min/max pair in the inspector.
    /// </summary>
    public sealed class MinMaxInputAttribute : PropertyAttribute
    {
    }
}
