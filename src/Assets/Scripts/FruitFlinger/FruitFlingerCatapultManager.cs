using UnityEngine;
using System;

public class FruitFlingerCatapultManager : MonoBehaviour
{
	public const float GROUND_HEIGHT_MOD = 0.01f; //must be .01, magic number used in projectile rotation
	public const float TRIGGER_COOLDOWN = 0.5f; //can't fire more than 1 projectile every N seconds
	public const float ANGULAR_DELTA = 40.0f; //rotation is limited to this amount, faster
	
	private const string RED_DOT_NAME = "RedTargetDot"; //red dot denoting player target location
	private const float SCREEN_DECIMAL_TO_MAX_ANGLE = 0.2f;
	
	public static FruitFlingerCatapultManager Instance; //light singleton reference
	
	public GameObject[] fruitPrefabs;
	
	public Camera sceneCamera; //camera in scene which renders to main screen
	
	public GameObject catapultLateralPivot; //point for facing left <--> right
	public GameObject catapultVerticalPivot; //point for facing up
	public GameObject projectileSpawnPoint; //point from which projectiles emit itself
	public GameObject projectileExitPoint; //point along fruit arc where vector is taken and applied to fruit
	
	public LayerMask playerRaycastLayerMask;
	
	public Vector3 maxCatpultValues; //values applied to emulate min,max for motion
	public Vector3 minCatapultValues;
	
	public bool doShowRedDot;
	
	public FruitFlingerProjectile loadedFruit; //currently loaded fruit. can fire when not null
	
	//visual indicator of projectiles trajectory
	public LineRenderer lineRenderer;
	
	private GameObject redDot; //reference to location on screen player is firing buns
	
	public float xAxis = 30.0F; //lateral plane (up/down)
	public float yAxis; //local rotation/lateral plane (left/right)
	public float power = 20.0F; //how hard they fire the trashdog
	
	public float moveDelta = 2.0f;
	public float rotateDelta = 90.0f;
	public float aimRotateDelta = 20.0f;
	public float aimPowerDelta = 2.0f;
	
	private Vector3 playerTargetPoint = Vector3.zero;
	
	private float triggerCooldown; //time before player can trigger again
	private float projectileSpawnHeight; //height of projectile instance when spawned
	private float pivotDistance; //distance to base of turret
	
	private Vector2 startPos;
	private Vector2 currentPos;
	
	private BetterList<string> possibleProjectiles = new BetterList<string>();
	
	private bool wasDown;

	private float lastxAxis = -1.0f;
	private float lastyAxis = -1.0f;
	private float lastPower = -1.0f;
	
	private PlanarTracker planarTracker = new PlanarTracker();

	public static bool SKIP_FRAME_FLAG = false;
	
	//only need fruit names since prefabs are provided
	static string[] fruitNames = new string[]{"Fruit1","Fruit2","Fruit3","Fruit4"};
	
	private Vector2 lastEndPos = Vector2.zero;
	/// <summary>
	/// Starts at the screen centre, so the first frame without tracking commits a centred aim and
	/// the first drag maps to mid-range angles.
	/// </summary>
	private Vector2 tempLastPos = new Vector2(Screen.width * .5f,Screen.height * .5f);
	private Vector2 lastStart = Vector2.zero;
	
	#region monobehavior
	
	private void Awake()
	{
		Instance = this;
	}
	
	private void OnDestroy()
	{
		Instance = null;
	}
	
	private void Start ()
	{
		planarTracker.doRequireMouseDown = true;
		
		if(lineRenderer != null)
		{
			lineRenderer.enabled = false;
		}
		
		//set pivot distance
		if(catapultLateralPivot != null)
		{
			pivotDistance = transform.position.z - catapultLateralPivot.transform.position.z;
		}
		if(projectileSpawnPoint != null)
		{
			projectileSpawnHeight = projectileSpawnPoint.transform.position.y;
		}
		loadFruit();
	}
	
	private void Update ()
	{
		// The tracker is updated before the play check, so its state stays current while the game
		// is paused.
		planarTracker.update(new Rect(0, 0, Screen.width, Screen.height));
		
		//don't run when not playing a game
		if(!FruitFlingerGameManager.Instance.isPlayingGame)
			return;
		
		//skip this frame, projectiles were just added to catapult and misfires flag was turned on
		if(SKIP_FRAME_FLAG)
		{
			SKIP_FRAME_FLAG = false;
			return;
		}
		
		if(loadedFruit != null && loadedFruit.isActive)
		{
			loadedFruit = null; //delink it since it expired
		}
		updateControls();
		updateLateralFacing();
		updateVerticalFacing();
		checkForTrigger();
		
		showFiringArc();
	}
	
	//calculate where the fruit will land and display a targeter, arc, etc
	private void showFiringArc()
	{
		if(lineRenderer == null)
		{
			return;
		}
		if(!FruitFlingerGameManager.Instance.isBonusing)
		{
			lineRenderer.enabled = false;
			return;
		}
		//calculate the arc
		lineRenderer.enabled = true;
		// Same direction and power as the real shot at fire time (spawn-to-exit direction, power
		// plus fruitPower), so the drawn arc matches the shot.
		Vector3 projectileStartingVelocity = (projectileExitPoint.transform.position - projectileSpawnPoint.transform.position).normalized * (loadedFruit == null ?power : power + loadedFruit.fruitPower);
		Vector3[] arcPoints = calculateArc(projectileStartingVelocity, projectileExitPoint.transform.position, 0.05f);
		
		//give each plot point a vertex
		lineRenderer.SetVertexCount(arcPoints.Length + 2);

		// The line starts one unit behind the spawn point, then the spawn point, then the arc,
		// hence two extra vertices.
		lineRenderer.SetPosition(0, projectileSpawnPoint.transform.position - projectileSpawnPoint.transform.forward);
		lineRenderer.SetPosition(1, projectileSpawnPoint.transform.position);
		for (int i = 2; i < arcPoints.Length + 2; i++) 
		{
			lineRenderer.SetPosition(i , arcPoints[i-2]);
		}
	}
	
	private void checkForTrigger()
	{
		//check to fire
		if(triggerCooldown > 0)
		{
			triggerCooldown -= Time.deltaTime;
			return;
		}
		// A press that starts with nothing loaded loads a fruit, so the release that follows has
		// something to fire.
		if(!wasDown && planarTracker.isTracking() && loadedFruit == null)
		{
			loadFruit();
		}
		// A shot fires on release, meaning tracked last frame and not this one. The cooldown
		// restarts even when no fruit was loaded.
		if(wasDown && !planarTracker.isTracking())
		{
			wasDown = planarTracker.isTracking();
			triggerCooldown = TRIGGER_COOLDOWN;
			if(loadedFruit != null)
			{
				loadedFruit.spawnPoint = projectileSpawnPoint;
				loadedFruit.exitPoint = projectileExitPoint;
				
				loadedFruit.power = power + loadedFruit.fruitPower;
				loadedFruit.fire();
				AudioFacade.Instance.PlaySound("pl_ff_catapult_fire");
				FruitFlingerGameManager.Instance.trashFired(loadedFruit.gameObject);
				loadedFruit = null;
			}
			else //load the next one
			{
				loadFruit();
			}
		}
		wasDown = planarTracker.isTracking();
	}
	
	private void loadFruit()
	{
		possibleProjectiles.Clear();
		for (int i = 0; i < fruitNames.Length; i++) 
		{
			possibleProjectiles.Add(fruitNames[i]);
		}
		//get a random type, remove it and loop through until one is found or all options are exhausted
		bool success = false;
		do
		{
			// Picks fruit names at random without replacement until one has a matching prefab. If
			// none matches, loadedFruit is left as it was.
			int indx = UnityEngine.Random.Range(0, possibleProjectiles.Count);
			success = loadFruit(possibleProjectiles[indx]);
			possibleProjectiles.RemoveAt(indx);
		} while (!success && possibleProjectiles.Count > 0);
	}
	
	private bool loadFruit(string fruitName)
	{
		GameObject newLoadedFruit = null;
		for (int i = 0; i < fruitPrefabs.Length; i++) 
		{
			if(fruitPrefabs[i].name != fruitName)
				continue;
			
			newLoadedFruit = (GameObject)Instantiate(fruitPrefabs[i]);
		}
		if(newLoadedFruit == null)
		{
			return false;
		}
		newLoadedFruit.transform.position = projectileSpawnPoint.transform.position;
		newLoadedFruit.transform.rotation = projectileSpawnPoint.transform.rotation;
		// Parented to the spawn point, so the loaded fruit follows the pivots while aiming.
		newLoadedFruit.transform.parent = projectileSpawnPoint.transform;
		loadedFruit = newLoadedFruit.GetComponent<FruitFlingerProjectile>();
		return true;
	}
	
	#endregion
	
	//mouse based for now
	private void updateControls()
	{
		//if something went wrong just return
		if(FruitFlingerGameManager.Instance == null  || FruitFlingerGameManager.Instance.groundPlane == null || projectileSpawnPoint == null || projectileExitPoint == null)
			return;
		
		if(!planarTracker.isTracking())
		{
			// On release the aim point is committed, clamped to the screen, so the next drag
			// carries on from where this one left it. Clearing lastStart makes the next tracked
			// frame set a fresh anchor.
			lastEndPos = new Vector2(Mathf.Clamp(tempLastPos.x,0,Screen.width), Mathf.Clamp(tempLastPos.y,0,Screen.height));
			lastStart = Vector2.zero;
			return;
		}
		
		currentPos = Input.mousePosition;
		
		// Vector2.zero stands for "no anchor yet"; the first tracked frame of a drag records its
		// own position as the anchor.
		if(lastStart == Vector2.zero)
		{
			lastStart = currentPos;
		}
		
		// The aim point is the last committed aim plus the current drag offset. Example:
		// lastEndPos (100,200), drag anchored at (400,300), mouse now at (450,280) gives
		// (150,180). It is not clamped here; it is clamped to the screen only when the drag ends.
		tempLastPos = new Vector2(lastEndPos.x + (currentPos.x - lastStart.x), lastEndPos.y + (currentPos.y - lastStart.y));
		
		yAxis = screenXPosAsAngle(tempLastPos.x);
		xAxis = screenYPosAsAngle(tempLastPos.y);
	}
	
	private float screenXPosAsAngle(float xPos)
	{
		return decimalXPosAsAngle(xPos/Screen.width);
	}
	
	private float decimalXPosAsAngle(float xDecimal)
	{
		// Maps a 0..1 screen fraction linearly onto the y components of the limit vectors and
		// clamps to them. Example: min.y -30, max.y 30, fraction 0.75 gives 0.75*60-30 = 15
		// degrees.
		return Mathf.Clamp(xDecimal * (maxCatpultValues.y - minCatapultValues.y) + minCatapultValues.y,minCatapultValues.y,maxCatpultValues.y);
	}
	
	private float screenYPosAsAngle(float yPos)
	{
		return decimalYPosAsAngle(yPos/Screen.height);
	}
	
	private float decimalYPosAsAngle(float yDecimal)
	{
		// Same mapping, using the x components of the limit vectors for the vertical angle.
		return Mathf.Clamp(yDecimal * (maxCatpultValues.x - minCatapultValues.x) + minCatapultValues.x,minCatapultValues.x,maxCatpultValues.x);
	}
	
	//turret facing and aim projectile spawn
	private void updateVerticalFacing()
	{
		if(catapultVerticalPivot == null || projectileSpawnPoint == null)
			return;
		Vector3 currentEuler = catapultVerticalPivot.transform.localEulerAngles;
		// MoveTowardsAngle takes the short way round 0/360 and turns at most rotateDelta degrees
		// per second. At 90 and 60 fps that is 1.5 degrees a frame.
		currentEuler.x = Mathf.MoveTowardsAngle(currentEuler.x, xAxis, Time.deltaTime * rotateDelta);
		catapultVerticalPivot.transform.localEulerAngles = currentEuler;
	}
	
	//turret facing, spawning angle is governed outside of this function
	private void updateLateralFacing()
	{
		if(catapultLateralPivot == null)
			return;
		Vector3 currentEuler = catapultLateralPivot.transform.localEulerAngles;
		currentEuler.y = Mathf.MoveTowardsAngle(currentEuler.y, yAxis, Time.deltaTime * rotateDelta);
		catapultLateralPivot.transform.localEulerAngles = currentEuler;
	}
	
	//handles computing list of vectors defining arc
	private Vector3[] calculateArc(Vector3 startingVelocity, Vector3 arcStartPoint,float timeStep = 0.05f)
	{
		// Steps height with gravity at a fixed interval while horizontal speed stays constant.
		// Example: vertical speed 10, step 0.05 gives +0.5 height, then speed 10 + gravity.y*0.05.
		// The last point added is at or below the ground plane. If the exit point already starts
		// at or below the ground, only the start point is returned.
		BetterList<Vector3> returnList = new BetterList<Vector3>();
		
		Vector3 exitVelocity = Vector3.zero;
		
		Vector3 currentPoint = arcStartPoint;
		float velocityY = startingVelocity.y;
		float heightY = projectileExitPoint.transform.position.y;
		
		returnList.Add(currentPoint);
		currentPoint.y = heightY;
		while(heightY > FruitFlingerGameManager.Instance.groundPlane.transform.position.y)
		{
			exitVelocity = currentPoint;
			
			heightY += velocityY * timeStep;
			velocityY += Physics.gravity.y * timeStep;
			
			currentPoint.y = heightY;
			currentPoint.x += startingVelocity.x * timeStep;
			currentPoint.z  += startingVelocity.z * timeStep;
			
			returnList.Add(currentPoint);
		}
		return returnList.ToArray();
	}
}

[Serializable]
public class BlockSpawnPattern
{
	public string name;
	public GameObject[] blockSpawnPoints;
}
