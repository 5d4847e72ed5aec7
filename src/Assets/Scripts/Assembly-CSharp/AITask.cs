/// <summary>
/// Kinds of task an AI can hold; None means no task.
/// </summary>
public enum AITask
{
    None,
    GoToCampSpot,
    GoToGoalPoint,
    GoToRandomTarget,
    ChaseAndAttackEnemy,
    InspectEnemyPos,
    InspectSound,
    HoldPositionForever,
    FollowTheLeader
}
