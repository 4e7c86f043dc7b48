/*
 * Moves the player fish toward the mouse pointer. Each frame the pointer is projected into the
 * world at the camera distance, clamped to the movement bounds, and approached with SmoothDamp.
 * The result is then clamped again to stay inside a screen-space border. The fish exposes itself
 * through the static Instance, flashes its renderers while post-hit invincibility lasts, and plays
 * a random splash sound when moving fast.
 */
using UnityEngine;
using System.Collections.Generic;

public class SSPlayerController : SnappySnacksFish {
	/// <summary>
	/// This is read by SSEnemyController to pull lower-ranked fish toward the player. Nothing here
	/// sets it.
	/// </summary>
	public static bool isSucking = false;
	public static SSPlayerController Instance;
	
	private const float SCREEN_BORDER = 0.15f; 
	private const float INVINCIBLE_TIME = 3f;
	private const float FLASH_SWITCH_TIME = 0.1f;
	private const float SPEED_MOD = 2.5f;
	private const float FRICTION = 4f;
	private const float MOVEMENT_EASE_TIME = 0.2f;

	private const float SPLASH_SOUND_SPEED = 8f;
	private const float SPLASH_SOUND_TIMEOUT = 0.5f;
	
	[System.NonSerialized]
	public Vector2 rotationalVelocity = Vector2.zero;
	
	List<Renderer> childRenderers = new List<Renderer>();
	
	bool isInvisible = false;
	bool isPaused = false;
	
	float invincibleTimer = 0;
	float lastFlashSwitch = 0;
	
	/// <summary>
	/// The smoothed position is kept apart from the transform. Because the transform is clamped to
	/// the screen border afterward, smoothing always continues from the unclamped value.
	/// </summary>
	Vector3 position = new Vector3();
	
	float velX = 0;
	float velY = 0;
	Vector3 desiredPos;
	
	protected override void Awake () {
		Instance = this;
		
		position = transform.position;
		
		// Both mesh and skinned renderers are collected so the whole model flashes.
		foreach(Renderer childRenderer in transform.GetComponentsInChildren<MeshRenderer>())
		{
			childRenderers.Add(childRenderer);
		}
		
		foreach(Renderer childRenderer in transform.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			childRenderers.Add(childRenderer);
		}
		
		base.Awake();
	}
	
	float lastSplashSoundTime = float.NegativeInfinity;
	
	void Update(){
		if(isPaused){	
			return;
		}
		
		base.Update();
		
		// Invincibility
		if(invincibleTimer > 0 ){	
			invincibleTimer -= Time.deltaTime;
			
			foreach(Renderer childRenderer in childRenderers)
			{
				// The renderers are visible while invincibleTimer % 0.1 is below 0.05, so they
				// toggle every 0.05 s.
				childRenderer.enabled = invincibleTimer % FLASH_SWITCH_TIME < 0.05f;
			}
		}
		
		desiredPos = 
		    SnappyCamera.Instance.camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, SnappyCamera.Instance.cameraDistance));
		
		desiredPos.x = Mathf.Clamp(desiredPos.x,
			SnappySnacksController.Instance.playerMovementBounds.xMin,
			SnappySnacksController.Instance.playerMovementBounds.xMax);
		desiredPos.y = Mathf.Clamp(desiredPos.y,
			SnappySnacksController.Instance.playerMovementBounds.yMin,
			SnappySnacksController.Instance.playerMovementBounds.yMax);
				
		
		// A 0.2 s ease time gives a quick but smooth follow. The 999 cap hardly limits speed.
		position.x = Mathf.SmoothDamp(position.x, desiredPos.x, ref velX, MOVEMENT_EASE_TIME, 999f, Time.deltaTime);
		position.y = Mathf.SmoothDamp(position.y, desiredPos.y, ref velY, MOVEMENT_EASE_TIME, 999f, Time.deltaTime);
		
		transform.position = position;

		// This picks splash1 to splash3, because the int upper bound is exclusive. A sound plays
		// at most once every 0.5 s.
		if(worldVelocity.magnitude > SPLASH_SOUND_SPEED && Time.time - lastSplashSoundTime > SPLASH_SOUND_TIMEOUT)
		{
			lastSplashSoundTime = Time.time;
			AudioFacade.Instance.PlaySound("splash" + Random.Range(1, 4));
		}
		
		Vector3 screenPos = SnappyCamera.Instance.camera.WorldToScreenPoint(transform.position);
		
		// The border is 15% on each side. For example, on a 1000-pixel-wide screen, x is kept
		// between 150 and 850.
		screenPos.x = Mathf.Clamp(screenPos.x, Screen.width * SCREEN_BORDER, Screen.width - (Screen.width * SCREEN_BORDER));
		screenPos.y = Mathf.Clamp(screenPos.y, Screen.height * SCREEN_BORDER, Screen.height - (Screen.height * SCREEN_BORDER));
		
		transform.position = SnappyCamera.Instance.camera.ScreenToWorldPoint(screenPos);
	}
	
	public bool isInvincible(){
		return invincibleTimer > 0;
	}
	
	void pause(){
		isPaused = true;
	}
	
	public void becomeInvincible(){
		invincibleTimer = INVINCIBLE_TIME;
		lastFlashSwitch = invincibleTimer;
	}
}
