using UnityEngine;

/// <summary>
/// A camera that keeps at an offset from its target and looks at it.
/// </summary>
public class SimpleTargetCamBase : MonoBehaviour
{
	public GameObject target;
	public Vector3 offset;

	public void SetTargetObject(GameObject targetObject, Vector3 targetOffset)
	{
		target = targetObject;
		offset = targetOffset;
	}

	void LateUpdate()
	{
		if (target != null)
		{
			transform.position = target.transform.position + offset;
			transform.LookAt(target.transform.position);
		}
	}
}
