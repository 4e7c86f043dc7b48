using System.Collections.Generic;
using UnityEngine;
using PelbeZa;
using GameTypes;

/// <summary>
/// Lays the river ahead of the boat with pieces from the TrackPool, each starting as the last one ends, the
/// first roughInPeices clean, and gives back the pieces the boat has left behind. Paused from reset until unpause.
/// </summary>
public class TrackManager : MonoBehaviour
{
	public static TrackManager Instance;

	public float peiceLength = 20;
	public int peicesAhead = 4;
	public int roughInPeices = 5;

	private List<GameObject> laidPeices = new List<GameObject>();
	private int peicesLaid = 0;
	private TrackType nextType = TrackType.ANY;
	private bool isPaused = true;

	// Track pieces until the start line
	public int roughIn { get; private set; }
	// How far the boat is along the piece it is on, 0..1
	public float trackProgressDecimal { get; private set; }
	// Index of the piece the boat is on
	public int currentPeice { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void reset()
	{
		foreach (GameObject peice in laidPeices)
		{
			TrackPool.Instance.disposeOfTrackPeice(peice);
		}
		laidPeices.Clear();
		peicesLaid = 0;
		nextType = TrackType.RIVER;
		currentPeice = 0;
		trackProgressDecimal = 0;
		roughIn = roughInPeices;
		isPaused = true;
		layPeices();
	}

	public void unpause()
	{
		isPaused = false;
	}

	void Update()
	{
		if (isPaused)
		{
			return;
		}
		float along = (SelrorelRacerGameManager.Instance.transform.position.z - transform.position.z) / peiceLength;
		currentPeice = Mathf.FloorToInt(along);
		trackProgressDecimal = along - currentPeice;
		roughIn = Mathf.Max(0, roughInPeices - currentPeice);

		while (laidPeices.Count > 0 && peicesLaid - laidPeices.Count < currentPeice)
		{
			TrackPool.Instance.disposeOfTrackPeice(laidPeices[0]);
			laidPeices.RemoveAt(0);
		}
		layPeices();
	}

	private void layPeices()
	{
		while (peicesLaid <= currentPeice + peicesAhead)
		{
			GameObject peice = peicesLaid < roughInPeices ? TrackPool.Instance.getRandomCleanTrackPeice(nextType, TrackType.ANY) : TrackPool.Instance.getRandomTrackPeice(nextType, TrackType.ANY);
			if (peice == null)
			{
				return;
			}
			peice.transform.parent = transform;
			peice.transform.localPosition = Vector3.forward * peicesLaid * peiceLength;
			nextType = System.Array.Find(TrackPool.Instance.trackPeices, p => p.trackPrefab.name == peice.name).endType;

			SelrorelGameSettings settings = SelrorelRacerGameManager.Instance.settings;
			foreach (TrackPickUpSpawner spawner in peice.GetComponentsInChildren<TrackPickUpSpawner>())
			{
				spawner.spawn(settings);
			}
			foreach (TrackObstacleSpawner spawner in peice.GetComponentsInChildren<TrackObstacleSpawner>())
			{
				spawner.spawn(settings);
			}
			laidPeices.Add(peice);
			peicesLaid++;
		}
	}
}
