/// <summary>
/// The three states of a crystal: at rest, bouncing or ascending.
/// </summary>
public enum CrystalState
{
	AT_REST,
	BOUNCING,
	ASCENDING
}
