/*
 * Rocks and bobs the object around the local pose it had at Start, like a boat on water. Start
 * saves the local rotation and position, and each frame Update rebuilds both from those saved
 * values plus sine and cosine waves of real time.
 */
using UnityEngine;

public class BoatRocker : MonoBehaviour
{
	private const float FREQUENCY_MULTI = 2.0f;
	private const float RANGE_MULTI = 0.75f;
	
	
	private const float RANGE_TILT = 2.25f;
	private const float RANGE_ROCK = 2.25f;
	private const float RANGE_VERT = 1.5f;
	
	private const float FREQUENCY_TILT = 0.2f;
	private const float FREQUENCY_ROCK = 0.28f;
	private const float FREQUENCY_VERT = 0.18f;
	
	private Vector3 initEulerAngles;
	private Vector3 initPosition;
	
	// Use this for initialization
	void Start ()
	{
		// The saved pose is the fixed base for every frame's offset, so the waves never build up
		// over time.
		initEulerAngles = transform.localEulerAngles;
		initPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{	
		// Real time keeps the motion going when timeScale is 0. The tilt about x swings ±2.25
		// degrees with a 5 s period (1 / 0.2). The rock about z also swings ±2.25 degrees, with a
		// period of about 3.57 s (1 / 0.28).
		transform.localEulerAngles = initEulerAngles + 
		  Vector3.right	  * Mathf.Sin(Time.realtimeSinceStartup * Mathf.PI * 2 * FREQUENCY_TILT)	* RANGE_TILT + 
		  Vector3.forward  * Mathf.Cos(Time.realtimeSinceStartup * Mathf.PI * 2 * FREQUENCY_ROCK)	* RANGE_ROCK;
		
		// The vertical bob moves ±1.5 units with a period of about 5.56 s (1 / 0.18).
		transform.localPosition = initPosition + Vector3.up * Mathf.Sin(Time.realtimeSinceStartup * Mathf.PI * 2 * FREQUENCY_VERT) * RANGE_VERT;
	}
}
