/*
 * Turns the camera about the vertical axis toward the catapult's projectile exit point, at no more
 * than 15 degrees per second.
 */
using UnityEngine;

public class FruitFlingerCamera : MonoBehaviour
{
	private float angle;
	private float rotationPerSecond = 15;
	
	private Vector3 direction = Vector3.zero;
	
	private void Update()
	{
		if (FruitFlingerCatapultManager.Instance == null)
		{
			return;
		}
		
		direction = transform.position - FruitFlingerCatapultManager.Instance.projectileExitPoint.transform.position;
		// Flattening the direction keeps the heading horizontal, so height differences do not
		// change the angle.
		direction.y = 0;
		
		angle = Vector3.Angle(Vector3.forward, direction.normalized);
		
		// Vector3.Angle is unsigned (0 to 180), so the side of the exit point picks the sign. A
		// camera straight along +z from the exit point gets angle 0, then 180, and so faces -z
		// toward it.
		if (transform.position.x < FruitFlingerCatapultManager.Instance.projectileExitPoint.transform.position.x)
		{
			angle = 180-angle;
		}
		else
		{
			angle = 180+angle;
		}
		
		angle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, angle,Time.deltaTime*rotationPerSecond);
		
		transform.eulerAngles = new Vector3(0,angle,0);
	}
}
