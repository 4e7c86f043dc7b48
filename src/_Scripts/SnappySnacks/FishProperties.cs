using UnityEngine;

/// <summary>
/// What a fish prefab is in the game: its size rank, the radius around its collision points, and the food and score it is worth when eaten.
/// </summary>
public class FishProperties : MonoBehaviour
{
	public int rank;
	public float collisionRadius;
	public int foodPoints;
	public int scorePoints;
	public Transform[] collisionPoints;
}
