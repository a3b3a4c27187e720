namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// State of a winch.
    /// </summary>
    public enum WinchState
    {
        Idle,
        RopeAttached
    }
}
