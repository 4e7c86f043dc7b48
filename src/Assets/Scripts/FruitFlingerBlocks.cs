/*
 * Restores a set of rigidbody blocks to their starting layout each time the object is enabled. On
 * the first enable with no saved states, it records each Rigidbody child's local position and
 * rotation. On later enables, it puts each block back and clears its velocities.
 */
using UnityEngine;

/// <summary>
/// Starting pose of one block, stored relative to the parent it was captured under.
/// </summary>
[System.Serializable]
public class BlockStartingState
{
	public Vector3 relativePos;
	public Vector3 relativeRot;
	public Rigidbody rigidRef;
	public Transform parentRef;
	
	
	/// <summary>
	/// Sets both the rigidbody position and the transform's local position. Linear and angular
	/// velocity are zeroed so the block starts at rest.
	/// </summary>
	public void reset()
	{
		rigidRef.position = relativePos + parentRef.position;
		rigidRef.transform.localPosition = relativePos;
		
		rigidRef.velocity = Vector3.zero;
		
		rigidRef.rotation = Quaternion.Euler(relativeRot + parentRef.eulerAngles);
		rigidRef.angularVelocity = Vector3.zero;
		
	}
}

public class FruitFlingerBlocks : MonoBehaviour 
{
	public BlockStartingState[] blockStateArray;
	
	private void OnEnable()
	{
		
		// The first enable only records poses and does not reset anything.
		if (blockStateArray == null || blockStateArray.Length == 0)
		{
			setUpBlockArray();
			return;
		}
		
		for (int i = 0; i< blockStateArray.Length; i++)
		{
			if (blockStateArray[i]== null)
			{
				continue;
			}
			blockStateArray[i].reset();
		}
	}
	
	private void setUpBlockArray()
	{
		// The array is sized to the child count. Slots for children without a Rigidbody stay null,
		// and OnEnable skips them.
		blockStateArray = new BlockStartingState[transform.childCount];
		
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child == null)
			{
				continue;
			}
			
			Rigidbody rigid = child.GetComponent<Rigidbody>();
			if (rigid == null)
			{
				continue;
			}
			
			blockStateArray[i] = new BlockStartingState();
			blockStateArray[i].relativePos = child.transform.localPosition;
			blockStateArray[i].relativeRot = child.transform.localEulerAngles;
			blockStateArray[i].rigidRef = rigid;
			blockStateArray[i].parentRef = transform;
		}
		
		
	}
	
}
