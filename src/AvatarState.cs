/// <summary>
/// The two states an avatar can be in: idle or walking.
/// </summary>
public enum AvatarState
{
	IDLE,
	WALK
}
