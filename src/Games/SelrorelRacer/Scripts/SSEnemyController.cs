/*
 * Runs an enemy fish through three states. It swims to random points inside the play area, drifts
 * to a stop, and then picks a new point. When it outranks the player, it sometimes swims
 * off-screen instead and destroys itself. Each frame, Update steers by blending the old heading
 * toward the target and clamps the fish inside the movement bounds unless it is exiting. Update
 * then handles the player's suction and contact with the player: the player is hurt or the fish is
 * eaten, depending on rank. Finally it removes fish that fall too far from the camera. Targets and
 * bounds come from the SnappySnacksController singleton.
 */
using UnityEngine;

public class SSEnemyController : SnappySnacksFish {
	private const float MAX_SPEED = 1.2f;    
	private const float MIN_SPEED = 0.2f;
	
	private const float DRIFT_TIME = 3f;
	private const float FAIL_TIME = 4f;
	
	private const float TURNING_SPEED = 8f;
	
	private const float CLEARANCE_DECIMAL = 0.15f;
	
	private const float FRICTION = 1f;
	private const float Z_DEPTH_RANGE = 0.3f;
	
	Vector3 targetLocation;
	Vector3 velocity;
	
	/// <summary>
	/// Speed in units per second. It is rolled again in the 0.2 to 1.2 range at Awake and whenever
	/// a new target is chosen.
	/// </summary>
	float currentSpeed = MAX_SPEED;
	float failTimer;
	float driftTimer;
	
	Vector3 zDepth;
	
	/// <summary>
	/// Set when the unclamped position left the bounds. The next MOVING_TO_POINT update then turns
	/// ten times faster, away from the edge.
	/// </summary>
	bool didHitSideLastUpdate;
	
	SSEnemyMoveState moveState;
	
	/// <summary>
	/// Speed, target and depth are set up before base.Awake. After it, the inherited bubble emitter
	/// is destroyed and its field is cleared.
	/// </summary>
	protected override void Awake () {
		currentSpeed = Random.Range(MIN_SPEED, MAX_SPEED);
		
		chooseNewTargetLocation();
		
		// The random depth offset lies in ±0.3. It is added after z is pinned to the controller's
		// plane each frame, which spreads fish in depth.
		zDepth = Vector3.forward * Random.Range(-Z_DEPTH_RANGE, Z_DEPTH_RANGE);
	
		base.Awake();
		Destroy(bubbleEmitter);
		bubbleEmitter = null;
	}
	
	void chooseNewTargetLocation()
	{		
		// Resetting failTimer gives the fish 4 s to reach the new point before it gives up and
		// drifts.
		targetLocation = SnappySnacksController.Instance.getRandomPlayLocation(CLEARANCE_DECIMAL);
		
		failTimer = FAIL_TIME;
	}
		
	void Update () {
		// When paused or on a zero-length frame, nothing runs, including the base update, so the
		// timers stay frozen.
		if(Time.timeScale == 0 || Time.deltaTime == 0){return;}
		
		base.Update();
		
		bool isInPlayArea = SnappySnacksController.Instance.currentPlayerMovementBounds.Contains(transform.position);
		
		Vector3 oldHeading = currentHeading;
		switch(moveState)
		{
			case SSEnemyMoveState.MOVING_TO_POINT:
				currentHeading = (targetLocation - transform.position).normalized;
				// velocity holds this frame's displacement, not a per-second rate. The turn
				// fraction is, for example, 0.02 s × 8 = 0.16 per frame. After a side hit, 1.6 is
				// clamped to 1, which snaps the fish to the new heading.
				velocity = Vector3.Lerp(oldHeading, currentHeading, Mathf.Clamp01(Time.deltaTime * TURNING_SPEED * (didHitSideLastUpdate ? 10 : 1))) * currentSpeed * Time.deltaTime;
				failTimer -= Time.deltaTime;
				
				// The fish starts drifting within 0.6 units of the target. A timeout counts only
				// inside the play area, so a fish that is still outside keeps heading in. The
				// drift lasts 1.5 to 3 s.
				if((isInPlayArea && failTimer <= 0) || Vector3.Distance(transform.position, targetLocation) < 0.6f)
				{
					moveState = SSEnemyMoveState.DRIFITNG;
					driftTimer = 1.5f + (DRIFT_TIME * Random.value * 0.5f);				
				}
				
				break;
			case SSEnemyMoveState.DRIFITNG:
					// Velocity loses a deltaTime fraction each frame, about 1% at 0.01 s, which
					// gives a roughly exponential slowdown.
					velocity -= velocity * (FRICTION * Time.deltaTime);
					driftTimer -= Time.deltaTime;
					if(driftTimer <= 0)
					{
						// Only a fish that outranks the player can leave, with a 5% chance each
						// time a drift ends.
						if(rank > SSPlayerController.Instance.rank && Random.value < 0.05f)
						{
							exitPlayArea();
						}
						else
						{
							chooseNewTargetLocation();
							moveState = SSEnemyMoveState.MOVING_TO_POINT;
							
							currentSpeed = Random.Range(MIN_SPEED, MAX_SPEED);
						}
					}
				break;
			case SSEnemyMoveState.EXITING_PLAY_AREA:
					currentHeading = (targetLocation - transform.position).normalized;
					// Exiting uses Slerp and has no side-hit boost. The fish is destroyed when it
					// arrives or when its 6 s timer runs out.
					velocity = Vector3.Slerp(oldHeading, currentHeading, Mathf.Clamp01(Time.deltaTime * TURNING_SPEED)) * currentSpeed * Time.deltaTime;
					failTimer -= Time.deltaTime;
		
					if(failTimer <= 0 || Vector3.Distance(transform.position, targetLocation) < 0.6f)
					{
						Destroy(this.gameObject);
					}
				break;
		}
		
		didHitSideLastUpdate = false;
		
		// Movement is four times faster outside the play area, so fish that spawn off-screen reach
		// it quickly.
		Vector3 newPosition = (transform.position + (velocity * (isInPlayArea?1:4)));
		newPosition.z = SnappySnacksController.Instance.transform.position.z;
		
		if(moveState != SSEnemyMoveState.EXITING_PLAY_AREA)
		{
			// The bounds are inset by collisionRadius so the whole fish stays inside. The clamp is
			// skipped while exiting so the fish can leave.
			if(newPosition.x < SnappySnacksController.Instance.playerMovementBounds.x + collisionRadius
				|| newPosition.x > SnappySnacksController.Instance.playerMovementBounds.x + SnappySnacksController.Instance.playerMovementBounds.width - collisionRadius
				|| newPosition.y < SnappySnacksController.Instance.playerMovementBounds.y + collisionRadius
				|| newPosition.y > SnappySnacksController.Instance.playerMovementBounds.y + SnappySnacksController.Instance.playerMovementBounds.height - collisionRadius)
			{
				didHitSideLastUpdate = true;	
			}
			
			newPosition.x = Mathf.Clamp(newPosition.x, SnappySnacksController.Instance.playerMovementBounds.x + collisionRadius, SnappySnacksController.Instance.playerMovementBounds.x + SnappySnacksController.Instance.playerMovementBounds.width - collisionRadius);
			newPosition.y = Mathf.Clamp(newPosition.y, SnappySnacksController.Instance.playerMovementBounds.y + collisionRadius, SnappySnacksController.Instance.playerMovementBounds.y + SnappySnacksController.Instance.playerMovementBounds.height - collisionRadius);
		}
		
		transform.position = newPosition + zDepth;
		// The heading follows the real velocity and becomes oldHeading on the next frame. Drifting
		// only shrinks velocity, so the direction holds.
		currentHeading = velocity.normalized; 
		
		// Sucking
		if(SSPlayerController.Instance != null && SSPlayerController.isSucking && rank < SSPlayerController.Instance.rank)
		{
			// Lower-ranked fish are pulled toward the player at Lerp(0.2, 1.2, 0.65) = 0.85 units
			// per second.
			transform.position += (SSPlayerController.Instance.transform.position - transform.position).normalized * Mathf.Lerp(MIN_SPEED, MAX_SPEED, 0.65f)  * Time.deltaTime;	
		}
		
		// Eat!
		if(SSPlayerController.Instance != null && checkForFishCollision(SSPlayerController.Instance))
		{
			// On contact, a fish of equal or higher rank hurts the player unless the player is
			// invincible. A lower-ranked fish is eaten and removed.
			if(rank >= SSPlayerController.Instance.rank)
			{
				if(!SSPlayerController.Instance.isInvincible()){
					SnappySnacksController.Instance.PlayerHit();
				}
			}
			else
			{						
				SnappySnacksController.Instance.playerAteFish(this);
				Destroy(this.gameObject);
			}
		}
		
		// Fish more than 1.1 times the spawn distance from the camera are removed.
		if(xDistFromCam > SnappySnacksController.Instance.spawnDistFromCamera * 1.1f)
		{
			Destroy(this.gameObject);	
		}
	}
	
	/// <summary>
	/// If the controller is gone, the fish is simply destroyed. Otherwise it targets a point 10
	/// units past the bounds edge on its own side of the camera, at a random height, with speed 1.8
	/// and a 6 s timeout.
	/// </summary>
	public void exitPlayArea()
	{
		if(SnappySnacksController.Instance == null){
			Destroy(gameObject);
			return;
		}
	
		targetLocation = new Vector3(transform.position.x < SnappyCamera.Instance.transform.position.x ? SnappySnacksController.Instance.playerMovementBounds.xMin - 10 : SnappySnacksController.Instance.playerMovementBounds.xMax + 10, 
			Random.Range(SnappySnacksController.Instance.playerMovementBounds.yMin, SnappySnacksController.Instance.playerMovementBounds.yMax));
		
		currentSpeed = MAX_SPEED * 1.5f;
		moveState = SSEnemyMoveState.EXITING_PLAY_AREA;
		failTimer = FAIL_TIME * 1.5f;
	}
}
