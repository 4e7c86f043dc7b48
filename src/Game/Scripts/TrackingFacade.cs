/*
 * Writes each metric and its value to the Unity console, nothing more.
 */
using UnityEngine;

namespace Yowie
{
	public class TrackingFacade : MonoBehaviour
	{
		public void LogMetric(string metric, string value, bool isTimed)
		{
			Debug.Log("Tracking: " + metric + " [" + value + "]");
		}
	}
}
