namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// State of an ease-in/loop/ease-out animation.
    /// </summary>
    public enum AnimationStateType
    {
        Idle,
        Trigger,
        EaseIn,
        Loop,
        EaseOut
    }
}
