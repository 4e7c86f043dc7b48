using System.Collections.Generic;
using UnityEngine;
using Yowie;

/// <summary>
/// The start, on the first scene's first object: creates the facades and the GUI layout, runs the queued
/// operations in order (the scene's GUI loaders among them), then follows the flow's first link (the loading screen, whose "Main" level holds the content downloads).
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
		Facades<FidelityManager>.Register(new FidelityManager());
		GameObject gui = new GameObject("GUIEd_Layout");
		GUIEd_Layout layout = gui.AddComponent<GUIEd_Layout>();
		gui.AddComponent<Camera>();
		layout.guiCamera = gui.AddComponent<GUIEd_Camera>();
		Facades<FlowFacade>.Instance.AddLocationChangeTarget(new GUILayoutFacade(layout));
		WebServiceFacade webService = gameObject.AddComponent<WebServiceFacade>();
		webService.InitSaveData();
		gameObject.AddComponent<NewsFacade>();
		gameObject.AddComponent<PartnersFacade>();
		gameObject.AddComponent<QuizFacade>();
		_operationQueue = gameObject.AddComponent<OperationQueue>();
		_operationQueue.operations.Add(webService);
		_operationQueue.operations.Add(gameObject.AddComponent<StickerFacade>());
		_operationQueue.operations.AddRange(operations);
		webService.operationQueue = _operationQueue;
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
