namespace Alvitec.RigidbodyParentSystem
{
    /// <summary>Where a parent force comes from.</summary>
    public enum ForceType
    {
        /// <summary>The velocity of a rigidbody at the child's position.</summary>
        Rigidbody,
        /// <summary>The velocity of a moving transform.</summary>
        Velocity
    }
}
