/*
 * Serializable pool entries for track pieces, hazards and pickups. Each one keeps its free
 * instances in an array used as a stack, taking from and adding to the end.
 */
using UnityEngine;
using GameTypes;

namespace PelbeZa
{
	/// <summary>
	/// A prefab's entry in the TrackPool: its free instances, named as the prefab is, handed out and taken back.
	/// </summary>
	[System.Serializable]
	public class TrackPoolItem
	{
		public GameObject[] instancePool;

		public GameObject removePeiceFromPool()
		{
			// Takes the last free instance. The array must not be empty, so callers check
			// availability first.
			GameObject peice = instancePool[instancePool.Length - 1];
			// Shrinking the array drops the taken instance, so a pool of 10 now holds 9 free.
			System.Array.Resize(ref instancePool, instancePool.Length - 1);
			peice.SetActive(true);
			return peice;
		}

		public void addPeiceToPool(GameObject peice)
		{
			peice.SetActive(false);
			System.Array.Resize(ref instancePool, instancePool.Length + 1);
			instancePool[instancePool.Length - 1] = peice;
		}
	}

	[System.Serializable]
	public class TrackPeice : TrackPoolItem
	{
		public GameObject trackPrefab;
		public TrackType startType;
		public TrackType endType;
		public bool isSafePeice;
		public int frequency = 1;
	}

	[System.Serializable]
	public class TrackObstacle : TrackPoolItem
	{
		public GameObject obstaclePrefab;
		public HazardType obstacleType;
	}

	[System.Serializable]
	public class TrackPickUp : TrackPoolItem
	{
		public GameObject pickupPrefab;
		public PickUpType pickUpType;
	}
}
