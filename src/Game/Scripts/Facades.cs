/*
 * Global registries and a queue that runs start-up operations one at a time; Facades<T> keeps one
 * instance per type, the last registered replacing any earlier one.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Facades<T>
{
	public static T Instance { get; private set; }

	public static void Register(T facade)
	{
		Instance = facade;
	}
}

public enum OperationStage
{
	IN_PROGRESS,
	COMPLETE
}

public interface IQueuedOperation
{
	OperationStage operationStage { get; set; }
	void StartOperation();
}

/// <summary>
/// Starts each queued operation in turn, the next one once the one before is complete.
/// </summary>
public class OperationQueue : MonoBehaviour
{
	public List<MonoBehaviour> operations = new List<MonoBehaviour>();
	private IQueuedOperation _current;

	void Update()
	{
		while (operations.Count > 0)
		{
			if (_current == null)
			{
				// Each entry must implement IQueuedOperation, or this cast throws.
				_current = (IQueuedOperation)operations[0];
				Debug.Log("OperationQueue: starting " + operations[0].GetType().Name);
				_current.StartOperation();
			}
			// An operation that completes during StartOperation is removed in the same frame, so
			// several can finish in one Update.
			if (_current.operationStage != OperationStage.COMPLETE)
			{
				return;
			}
			operations.RemoveAt(0);
			_current = null;
		}
	}

	public int GetOperationQueueLength()
	{
		return operations.Count;
	}
}
