namespace Alvitec.FarLoneSails
{
    /// <summary>Number of the player controlling a character.</summary>
    public enum PlayerNr
    {
        Player1
    }
}
