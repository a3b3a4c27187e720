namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// One explosive barrel of the "Fire in the hole" achievement: the stat set when it is blown up.
    /// </summary>
    [System.Serializable]
    public sealed class FireInTheHoleProgress
    {
        public string attributeIdentifier = "";
    }
}
