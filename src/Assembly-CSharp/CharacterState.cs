/// <summary>
/// Character states with UnarmedIdle at zero, covering idle, movement, crouch, strafe, in-air and
/// sitting.
/// </summary>
public enum CharacterState
{
    UnarmedIdle = 0,
    UnarmedCrouchIdle,
    UnarmedRunForward,
    UnarmedCrouchForward,
    PistolStrafeRight,
    PistolStrafeLeft,
    InAir,
    SprintForward,
    CrouchStrafeLeft,
    CrouchStrafeRight,
    SittingIdle
}
