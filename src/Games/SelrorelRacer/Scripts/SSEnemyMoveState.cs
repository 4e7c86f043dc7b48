/// <summary>
/// What an enemy fish is doing: swimming to a point, drifting to a stop, or leaving the play area.
/// </summary>
public enum SSEnemyMoveState
{
	MOVING_TO_POINT,
	DRIFITNG,
	EXITING_PLAY_AREA
}
