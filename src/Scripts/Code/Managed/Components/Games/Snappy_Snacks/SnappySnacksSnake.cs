/*
 * Moves a snake in a straight line at a random speed toward a random point in the play area. It
 * hurts the player on contact unless the player is invincible. It destroys itself once it has
 * spent a total of ten seconds outside the player's movement bounds.
 */
using UnityEngine;

public class SnappySnacksSnake : SnappySnacksFish
{
	private const float DEATH_OUT_OF_PLAY_AREA_TIME = 10f;
	private const float MAX_SPEED = 3f;
	private const float MIN_SPEED = 1f;
	
	private float speed;
	
	private float deathTimer = DEATH_OUT_OF_PLAY_AREA_TIME;

	// Use this for initialization
	void Start () 
	{
		// The heading is fixed once here and never changed in this class, so the snake keeps a
		// straight path.
		currentHeading = (SnappySnacksController.Instance.getRandomPlayLocation(.25f) - transform.position).normalized;
		// Random.Range for floats includes both ends, so the speed lies between 1 and 3 units per
		// second.
		speed = Random.Range(MIN_SPEED, MAX_SPEED);
		
		_animation = GetComponentInChildren<Animation>();
		if (_animation)
		{
			// The swim clip plays at half speed, since the check above leaves out objects without
			// an Animation.
			_animation["Swim"].normalizedSpeed = 0.5f;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		base.Update();
		
		Vector3 pos = transform.position + (currentHeading * speed * Time.deltaTime);
		transform.position = pos;
		
		//Death of being out of play area
		Rect pArea = SnappySnacksController.Instance.currentPlayerMovementBounds;
		if(!pArea.Contains(new Vector2(pos.x, pos.y)))
		{
			// The timer only counts down while outside and is not refilled on return, so time
			// outside adds up across visits.
			deathTimer -= Time.deltaTime;
		}
		
		if(deathTimer <= 0f)
		{
			Destroy(this.gameObject);
		}
		
		//Check collision
		if(SSPlayerController.Instance != null && !SSPlayerController.Instance.isInvincible())
		{
			// PlayerHit is called on every frame of contact, as long as the player is not
			// invincible.
			if(checkForFishCollision(SSPlayerController.Instance))
			{
				SnappySnacksController.Instance.PlayerHit();
			}
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.Lerp(Color.Lerp(Color.white, Color.blue, .5f), Color.white, .45f);
		
		// Draw Collision Points
		for (int i = 0; i < collisionPoints.Length; ++i) 
		{
			// Empty slots in collisionPoints are skipped so the gizmo draw does not fail on them.
			if(collisionPoints[i] == null)
			{
				continue;
			}
			GizmosPlus.drawCircle(collisionPoints[i].position, transform.right, collisionRadius, 30);
		}
	}
}
