using System.Collections.Generic;
using UnityEngine;
using GameTypes;

/// <summary>
/// A spot on a track piece that may hold a hazard of its type from the TrackPool, by the game's hazard chance,
/// when the piece is laid; releaseAllHazards gives it back.
/// </summary>
public class TrackObstacleSpawner : MonoBehaviour
{
	public HazardType hazardType;

	private List<GameObject> hazards = new List<GameObject>();

	public void spawn(SelrorelGameSettings settings)
	{
		if (Random.value >= settings.hazardSpawnChance || !TrackPool.Instance.hasAvalibleHazard(hazardType))
		{
			return;
		}
		GameObject hazard = TrackPool.Instance.getHazard(hazardType);
		hazard.transform.parent = transform;
		hazard.transform.localPosition = Vector3.zero;
		hazards.Add(hazard);
	}

	public void releaseAllHazards()
	{
		foreach (GameObject hazard in hazards)
		{
			hazard.transform.parent = TrackPool.Instance.transform;
			TrackPool.Instance.disposeOfHazard(hazard);
		}
		hazards.Clear();
	}
}
