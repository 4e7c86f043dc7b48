using UnityEngine;

/// <summary>
/// A time target: a fruit that hits it knocks it down for extra time; knockDown clears it away.
/// </summary>
public class FruitFlingerTarget : MonoBehaviour
{
	public void knockDown()
	{
		FruitFlingerGameManager.Instance.timeTargetKnockedDown(gameObject, true);
	}

	public void OnCollisionEnter(Collision other)
	{
		if (other.transform.GetComponent<FruitFlingerProjectile>() != null)
		{
			FruitFlingerGameManager.Instance.timeTargetKnockedDown(gameObject, false);
		}
	}
}
