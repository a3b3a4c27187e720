namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Position of the item collector's pipe.
    /// </summary>
    public enum ItemCollectorState
    {
        Up,
        Down
    }
}
