namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Side of the button from which it is pushed.
    /// </summary>
    public enum TriggerPosition
    {
        Left,
        Right
    }
}
