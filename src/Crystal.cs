/*
 * Moves a crystal through a one-way cycle: it slides and slows while bouncing, waits at rest until
 * the current player's avatar is within reach, then rises with easing and destroys itself. Update
 * runs the steps in this order, so a crystal can stop, be collected and start rising in one frame,
 * and because collecting leaves AT_REST, the pickup sound and counter updates run once per
 * crystal.
 */
using UnityEngine;

public class Crystal : MonoBehaviour
{
	private const float ASCENSION_HEIGHT = 20f;
	private const float ASCENSION_TIME = 2f;
	private const float PICKUP_DISTANCE_THRESHOLD = 1f;
	private const float DIRECTIONAL_VELOCITY_THRESHOLD = 1f;

	private Vector3 directionalVelocity;
	private Vector3 verticalVelocity;

	[HideInInspector]
	public int crystalIndex = -1;

	private float ascensionStartHeight;
	private float ascensionTimer;

	private CrystalState state = CrystalState.AT_REST;


	public void startBouncing(Vector3 direction)
	{
		state = CrystalState.BOUNCING;
		directionalVelocity = direction;
	}


	void Update()
	{
		updateBounce();
		updatePlayerTracking();
		updateAscending();
	}


	void updateBounce()
	{
		if (state != CrystalState.BOUNCING)
			return;

		transform.position += directionalVelocity * Time.deltaTime;
		// Lerp with t = deltaTime removes that fraction of the velocity each frame, e.g. about
		// 1.7% per frame at 60 fps, so the slide decays smoothly until it drops under 1 unit per
		// second and the crystal rests.
		directionalVelocity = Vector3.Lerp(directionalVelocity, Vector3.zero, Time.deltaTime);

		if (directionalVelocity.magnitude < DIRECTIONAL_VELOCITY_THRESHOLD)
			state = CrystalState.AT_REST;
	}


	void updatePlayerTracking()
	{
		if (state != CrystalState.AT_REST || YOWAPP_AvatarFacade.Instance == null || !YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
			return;

		// Get the player height and then adjust crystal height to that level (y component only)
		GameObject currentPlayer = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
		// Copying the player's y makes the distance horizontal only, e.g. player (0,5,0) and
		// crystal (0.6,0,0.6) are 0.85 apart, so the crystal is collected despite the height gap.
		Vector3 crystalHeightPosition = transform.position;
		crystalHeightPosition.y = currentPlayer.transform.position.y;
		float distance = Vector3.Distance(currentPlayer.transform.position, crystalHeightPosition);

		if (distance > PICKUP_DISTANCE_THRESHOLD)
			return;

		// We are within the distance to pick the crystal up so do that
		state = CrystalState.ASCENDING;
		ascensionStartHeight = transform.position.y;
		ascensionTimer = ASCENSION_TIME;

		// Sound it
		AudioFacade.Instance.PlaySound("crystal_collect");

		// Update our internal counter
		if (Ranger.Instance != null)
			Ranger.Instance.UpdateCrystalsEarned(1, "Hub");

		if (MenuBar.Instance != null)
			MenuBar.Instance.setScoreData();

		// And let our crystal manager know we've removed a crystal
		if (HubCrystalManager.Instance != null)
			HubCrystalManager.Instance.crystalRemoved(this.gameObject);
	}


	void updateAscending()
	{
		if (state != CrystalState.ASCENDING)
			return;

		ascensionTimer -= Time.deltaTime;

		// Get our ascension position using easing functions
		float ascendProgress = Mathf.Clamp01(1f - ascensionTimer / ASCENSION_TIME);
		Vector3 position = transform.position;
		position.y = ascensionStartHeight + ASCENSION_HEIGHT * Easing.Ease(Easing.EaseType.EaseOutCubic, ascendProgress);
		transform.position = position;

		if (ascensionTimer <= 0f)
		{
			Destroy(gameObject);
		}
	}


	void OnDrawGizmosSelected()
	{
		GizmosPlus.drawCircle(transform.position, transform.up, PICKUP_DISTANCE_THRESHOLD, 30);
	}

}
