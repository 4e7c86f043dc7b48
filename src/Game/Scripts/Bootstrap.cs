using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start, on the first scene's first object: creates the facades, runs the queued operations
/// in order, then follows the flow's first link.
/// </summary>
public class Bootstrap : MonoBehaviour
{
	public string firstLink = "Start";
	public List<MonoBehaviour> operations = new List<MonoBehaviour>();
	private OperationQueue _operationQueue;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		gameObject.AddComponent<Ranger>();
		gameObject.AddComponent<ExternalMessageHandler>();
		Facades<SaveDataFacade>.Register(gameObject.AddComponent<SaveDataFacade>());
		Facades<LocalisationFacade>.Register(gameObject.AddComponent<LocalisationFacade>());
		Facades<AudioFacade>.Register(gameObject.AddComponent<AudioFacade>());
		Facades<TrackingFacade>.Register(gameObject.AddComponent<TrackingFacade>());
		Facades<FlowFacade>.Register(gameObject.AddComponent<FlowFacade>());
		_operationQueue = gameObject.AddComponent<OperationQueue>();
		_operationQueue.operations.AddRange(operations);
	}

	void Update()
	{
		if (_operationQueue.GetOperationQueueLength() == 0)
		{
			enabled = false;
			Facades<FlowFacade>.Instance.FollowGlobalLink(firstLink);
		}
	}
}
