/*
 * Fires the hub's enter-area and exit-point callbacks, keyed by this object's name, once each time
 * the player's avatar comes within a radius taken from this object's SphereCollider.
 */
using UnityEngine;

public class PlayerHitArea : MonoBehaviour 
{
	private float radius;

	private bool wasInArea = false;

	void Start()
	{
		SphereCollider collider = GetComponent<SphereCollider>();
		
		if(collider != null)
		{
			radius = collider.radius;
			// The collider is disabled, so only its raw radius is used, without transform scale or
			// collider center. With no collider the radius stays 0 and nothing fires.
			collider.enabled = false;
		}		
	}

	void Update () 
	{
		if(HubHUD.Instance == null || !YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
		{
			return;
		}

		GameObject playerObject = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();

		float distance = Vector3.Distance(transform.position, playerObject.transform.position);
		
		if(distance < radius)
		{
			if(wasInArea)
			{
				return;
			}
			HubHUD.Instance.onPlayerEnteredArea(this.gameObject.name);

			if(HubCameraManager.Instance != null)
			{
				HubCameraManager.Instance.usedExitPoint(this.gameObject.name);
			}
			wasInArea = true;

			return;
		}
		else
		{
			wasInArea = false;
			return;
		}
	}
}
