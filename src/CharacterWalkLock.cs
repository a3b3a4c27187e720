namespace Alvitec.FarLoneSails
{
    /// <summary>The side the character may not walk further to (too far from the vehicle).</summary>
    public enum CharacterWalkLock
    {
        None,
        Left,
        Right
    }
}
