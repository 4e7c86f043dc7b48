/// <summary>
/// Follows positions over the last trackingTime seconds.
/// </summary>
public class PositionTracker
{
	private float _trackingTime;

	public PositionTracker(float trackingTime)
	{
		_trackingTime = trackingTime;
	}
}
