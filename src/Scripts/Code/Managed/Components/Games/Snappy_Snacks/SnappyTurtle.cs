/*
 * Moves a turtle in a straight line toward a random point in the play area. Two seconds after it
 * first enters the player's movement bounds it drops one pickup. It destroys itself after a total
 * of ten seconds outside those bounds.
 */
using UnityEngine;

public class SnappyTurtle : SnappySnacksFish
{
	private const float DROP_TIME = 2f;
	private const float MAX_SPEED = 2f;
	private const float MIN_SPEED = 1f;
	
	public GameObject pickupToDrop;
	private float speed;

	/// <summary>
	/// This flag stays true once set, so the drop timer keeps running even after the turtle leaves
	/// again.
	/// </summary>
	private bool enteredPlayArea = false;
	private bool hasDropped = false;
	private float dropTimer = DROP_TIME;
	private float deathTimer = 10f;

	// Use this for initialization
	void Start () 
	{
		currentHeading = (SnappySnacksController.Instance.getRandomPlayLocation(.25f) - transform.position).normalized;
		speed = Random.Range(MIN_SPEED, MAX_SPEED);
	}
	
	// Update is called once per frame
	void Update () 
	{
		base.Update();
		
		Vector3 pos = transform.position + (currentHeading * speed * Time.deltaTime);
		transform.position = pos;
		
		Rect movementArea = SnappySnacksController.Instance.currentPlayerMovementBounds;
		
		//Death of being out of play area
		if(!movementArea.Contains(new Vector2(pos.x, pos.y)))
		{
			// Time spent outside adds up across visits, because the timer is never refilled.
			deathTimer -= Time.deltaTime;
			if(deathTimer <= 0f)
			{
				Destroy(this.gameObject);
			}
		}
		else
		{
			enteredPlayArea = true;
		}
		
		if(enteredPlayArea && !hasDropped)
		{
			dropTimer -= Time.deltaTime;
			if(dropTimer <= 0f)
			{
				// The flag is set before spawning, so only one pickup is ever dropped.
				hasDropped = true;
				Instantiate(pickupToDrop, transform.position, Quaternion.identity);
			}
		}
	}
}
