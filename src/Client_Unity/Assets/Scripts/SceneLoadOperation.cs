/**
 * Implements logic to start and track loading a specified level/scene.
 * 
 * Attach an instance of this script to a GameObject in the scene that will
 * initiate the scene loading (the one that is currently loaded - not the one 
 * that will be loaded next). To specify the scene to load, assign a 
 * SceneLoader instance to this script via the Inspector.
 */

using UnityEngine;

public class SceneLoadOperation : MonoBehaviour, IQueuedOperation
{
    public SceneLoader sceneLoader;
    private OperationStage currentStage;

    public void StartOperation()
    {
        // A missing loader or a refused load marks the operation complete at once, so the queue
        // moves on.
        if (sceneLoader == null) {
            Debug.LogWarning("SceneLoaderOperation: SceneLoader not assigned in Editor!");
            this.currentStage = OperationStage.COMPLETE;
            return;
        }

        bool loadWasAttempted = sceneLoader.AttemptLoadLevel();
        if(loadWasAttempted == false) {
            Debug.LogWarning("SceneLoaderOperation: SceneLoader did not start scene loading!");
            this.currentStage = OperationStage.COMPLETE;
            return;
        }

        this.currentStage = OperationStage.IN_PROGRESS;
    }

    /**
     * On each update, waits for the scene to be considered "loaded" it will
     * set the current stage to "complete" (so the operation can move on)
     */
    void Update()
    {
        // Done once the active level name equals levelName; if the loader is cleared mid-load, the
        // stage stays IN_PROGRESS.
        if(currentStage == OperationStage.IN_PROGRESS
           && sceneLoader != null
           && Application.loadedLevelName == sceneLoader.levelName)
        {
            this.currentStage = OperationStage.COMPLETE;
        }
    }

    public OperationStage operationStage
    {
        // Writes are ignored; only StartOperation and Update change the stage.
        set { }
        get { return currentStage; }
    }

}
