/*
 * While a Fruit Flinger game is playing, checks every active trash projectile each frame against a
 * small region below goalPoint. A projectile whose name contains validTrashName scores as correct
 * and any other scores as wrong; either way a landing sound plays and the projectile is disposed
 * of. Hard collisions inside the same region also play the sound. A shared cooldown limits landing
 * sounds to one every half second.
 */
using UnityEngine;

public class FruitFlingerBasket : MonoBehaviour
{
	/// <summary>
	/// Seconds that must pass between landing sounds.
	/// </summary>
	private const float AUDIO_TIMER = 0.5f;
	
	public Transform goalPoint;
	private float audioTimer;
	public float goalRadius = 0.1f;
	/// <summary>
	/// This is a substring match, so the default empty string matches every projectile name.
	/// </summary>
	public string validTrashName = string.Empty;
	
	private static string[] landInBarrelSFX = new string[]
	{
		"pl_ff_land_in_barrel_01", 
		"pl_ff_land_in_barrel_02",  
		"pl_ff_land_in_barrel_03"
	};
	
	private void Update()
	{
		if (FruitFlingerGameManager.Instance == null || !FruitFlingerGameManager.Instance.isPlayingGame)
		{
			return;
		}
		
		// The cooldown only counts down while a game is playing.
		if (audioTimer > 0)
		{
			audioTimer -= Time.deltaTime;
		}
		
		// Each projectile found inside the region is scored, sounded and disposed of in the same
		// pass.
		for (int i = 0; i < FruitFlingerGameManager.Instance.activeTrashProjectiles.Count; i++)
		{
			if (!isInAreaCheck(FruitFlingerGameManager.Instance.activeTrashProjectiles[i].transform.position))
			{
				continue;
			}
			
			GameObject trashProjectile = FruitFlingerGameManager.Instance.activeTrashProjectiles[i];
			
			if (trashProjectile.name.Contains(validTrashName))
			{
				FruitFlingerGameManager.Instance.trashWentInBasket();
			}
			else
			{
				FruitFlingerGameManager.Instance.wrongTrashWentInBasket();
			}
			
			playBasketSFX();
			FruitFlingerProjectile proj = trashProjectile.GetComponent<FruitFlingerProjectile>();
			if (proj != null)
			{
				proj.dispose();
				
			}
			else
			{
				Debug.Log("Unable to find projectile script on trash!");
			}
			
			
		}
	}
	
	/// <summary>
	/// Cheap per-axis box tests reject most points first. It then rejects points above goalPoint
	/// and finally requires Euclidean distance within goalRadius, so the accepted region is the
	/// lower half of a sphere. With goalRadius 0.1, a point 0.05 directly below the goal passes and
	/// a point 0.05 above it fails.
	/// </summary>
	private bool isInAreaCheck(Vector3 point)
	{
		
		if (Mathf.Abs(point.x - goalPoint.position.x) > goalRadius)
		{
			return false;
		}
		if (Mathf.Abs(point.y - goalPoint.position.y) > goalRadius)
		{
			return false;
		}
		if (Mathf.Abs(point.z - goalPoint.position.z) > goalRadius)
		{
			return false;
		}
		
		if (point.y > goalPoint.position.y) 
		{
			return false;
		}
		
		if (Vector3.Distance(point,goalPoint.position) > goalRadius)
		{
			return false;
		}
		
		
		return true;
	}
	
	private void OnDrawGizmos()
	{
		
		if (goalPoint == null)
		{
			return;
		}
		
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(goalPoint.position, goalRadius);
	}
	
	public void OnCollisionEnter(Collision other)
	{
		// Only impacts with relative speed of 12 or more can play the sound.
		if (other.relativeVelocity.magnitude <12 )
		{
			return;
		}
		
		if (!isInAreaCheck(other.transform.position))
		{
			return;
		}
		
		playBasketSFX();
	}
	
	/// <summary>
	/// Skips the sound while the cooldown is running, then restarts the cooldown. The integer
	/// Random.Range excludes its upper bound, so one of the three clips is chosen.
	/// </summary>
	private void playBasketSFX()
	{
		if (audioTimer > 0)
		{
			return;
		}
		
		audioTimer = AUDIO_TIMER;
		
		AudioFacade.Instance.PlaySound(landInBarrelSFX[Random.Range(0, landInBarrelSFX.Length)], transform, 6, 0, false, 1);
	}
	
}
