using UnityEngine;

public class CubeRotator : MonoBehaviour {
	Transform cube;
	public float speed = 15.0f;
	bool shouldRotate = true;
	// Use this for initialization
	void Start () {
		cube = GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void Update () {
		if (shouldRotate) {
			// speed is in degrees per second around the local Z axis, so 15 makes a full turn in
			// 24 s.
			cube.Rotate(Vector3.forward, Time.deltaTime * speed);
		}
	}

	public void togglePauseRotation() {
		Debug.Log ("toggle pause");
		shouldRotate = !shouldRotate;
	}
}
