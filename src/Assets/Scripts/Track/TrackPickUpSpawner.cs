using System.Collections.Generic;
using UnityEngine;
using GameTypes;

/// <summary>
/// A spot on a track piece: when the piece is laid it may take a pickup from the TrackPool (a life, an
/// afterburner letter or a coin, by the game's spawn chances); releaseAllPickups gives it back.
/// </summary>
public class TrackPickUpSpawner : MonoBehaviour
{
	private List<GameObject> pickups = new List<GameObject>();

	public void spawn(SelrorelGameSettings settings)
	{
		float roll = Random.value;
		PickUpType type;
		if (roll < settings.lifeSpawnChance)
		{
			type = PickUpType.LIFE;
		}
		else if (roll < settings.lifeSpawnChance + settings.afterBurnerSpawnChance)
		{
			type = PickUpType.AFTERBURNER;
		}
		else if (roll < settings.lifeSpawnChance + settings.afterBurnerSpawnChance + settings.pickupSpawnChance)
		{
			type = PickUpType.COIN;
		}
		else
		{
			return;
		}
		if (!TrackPool.Instance.hasAvaliblePickup(type))
		{
			return;
		}
		GameObject pickup = TrackPool.Instance.getPickup(type);
		pickup.transform.parent = transform;
		pickup.transform.localPosition = Vector3.zero;
		pickups.Add(pickup);
	}

	public void releaseAllPickups()
	{
		foreach (GameObject pickup in pickups)
		{
			pickup.transform.parent = TrackPool.Instance.transform;
			TrackPool.Instance.disposeOfPickUp(pickup);
		}
		pickups.Clear();
	}
}
