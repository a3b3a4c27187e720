namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Side of a wheel.
    /// </summary>
    public enum WheelType
    {
        Left,
        Right
    }
}
