/*
 * Switches a particle emitter between random emit and idle phases. The idle phase gets longer as
 * more emitters exist.
 */
using UnityEngine;

public class BubbleEmitterController : MonoBehaviour
{
	static int numEmitters = 0;
	
	float emissionStartDelay;
	float emissionDuration;
	float idleDuration;
	
	// Use this for initialization
	void Awake ()
	{
		numEmitters++;
	}
	
	void OnDestroy()
	{
		numEmitters--;
	}
	
	void Start()
	{
		emissionDuration = Random.Range(2.0f, 4.0f);
		idleDuration = Random.Range(0.5f, 1.0f) * numEmitters;
		emissionStartDelay = Random.value * idleDuration;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The phase is found in real time. For example, with emit 3 s and idle 2 s, the cycle is 5
		// s and the emitter runs while the phase is below 3.
		particleEmitter.emit = (Time.realtimeSinceStartup + emissionStartDelay) % (emissionDuration + idleDuration) < emissionDuration;
	}
}
