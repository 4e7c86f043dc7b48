namespace GameTypes
{
	/// <summary>
	/// The kinds of river a track piece starts and ends in (a piece follows one that ends as it starts), of
	/// hazards on it and of pickups on it.
	/// </summary>
	public enum TrackType
	{
		ANY,
		RIVER,
		GORGE
	}

	public enum HazardType
	{
		ROCK,
		LOG
	}

	public enum PickUpType
	{
		COIN,
		LIFE,
		AFTERBURNER
	}
}
