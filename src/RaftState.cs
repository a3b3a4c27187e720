namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// State of a raft.
    /// </summary>
    public enum RaftState
    {
        Idle,
        Moving,
        OnEnd
    }
}
