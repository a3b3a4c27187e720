namespace Alvitec.SideScrollerCharacterController
{
    /// <summary>Movement state of the <see cref="CharacterMotor"/>.</summary>
    public enum CharacterMotorState
    {
        Idle,
        WalkingLeft,
        WalkingRight,
        Jumping,
        Falling
    }
}
