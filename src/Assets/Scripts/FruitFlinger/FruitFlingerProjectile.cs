using UnityEngine;

/// <summary>
/// A fruit on the catapult: fired from the exit point along the spawn-to-exit line at its power, it flies by
/// its rigidbody and gravity until a basket takes it or it falls below the ground.
/// </summary>
public class FruitFlingerProjectile : MonoBehaviour
{
	public float fruitPower;
	public float power;
	public GameObject spawnPoint;
	public GameObject exitPoint;
	public bool isActive;

	public void fire()
	{
		transform.parent = null;
		transform.position = exitPoint.transform.position;
		gameObject.AddComponent<Rigidbody>().velocity = (exitPoint.transform.position - spawnPoint.transform.position).normalized * power;
		isActive = true;
	}

	private void Update()
	{
		GameObject ground = FruitFlingerGameManager.Instance == null ? null : FruitFlingerGameManager.Instance.groundPlane;
		if (isActive && ground != null && transform.position.y < ground.transform.position.y)
		{
			dispose();
		}
	}

	public void dispose()
	{
		if (FruitFlingerGameManager.Instance != null)
		{
			FruitFlingerGameManager.Instance.trashExpired(gameObject);
		}
		Destroy(gameObject);
	}
}
