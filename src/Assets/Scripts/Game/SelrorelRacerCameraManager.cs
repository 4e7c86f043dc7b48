/*
 * Turns the camera's yaw from 110 degrees back to 0 over four seconds after startRotating is
 * called, then unpauses the track and starts the racer moving.
 */
using UnityEngine;

public class SelrorelRacerCameraManager : MonoBehaviour {
    private const float ROTATE_DEGREES = 110.0f;
    private const float ROTATE_TIME = 4.0f;

    private bool isRotating = false;
    private float rotateTimer = 0.0f;
    
	public void startRotating() {
        isRotating = true;
        rotateTimer = ROTATE_TIME;
    }

	void Update () {
        if( !isRotating ) {
            return;
        }
        rotateTimer -= Time.deltaTime;
        // Falls from 1 to 0 as the timer runs down: one second in, 3 / 4 = 0.75 gives a yaw of
        // 82.5 degrees.
        float percentage = Mathf.Clamp01( rotateTimer / ROTATE_TIME );

        Vector3 euler = transform.eulerAngles;
        euler.y = ROTATE_DEGREES * percentage;
        transform.eulerAngles = euler;
        if( percentage == 0 ) {
            isRotating = false;
            TrackManager.Instance.unpause();
            SelrorelRacerGameManager.Instance.startMoving();
        }
    }
}
