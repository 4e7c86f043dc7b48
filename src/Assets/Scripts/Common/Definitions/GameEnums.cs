/*
 * Named choices of gender and Yowie character, with values counting up from 0.
 */
namespace GameDefines
{
	public enum GENDER
	{
		BOY,
		GIRL
	}

	public enum YOWIE
	{
		BOOF,
		CRAG,
		DITTY,
		NAP,
		RUMBLE,
		SQUISH
	}
}
