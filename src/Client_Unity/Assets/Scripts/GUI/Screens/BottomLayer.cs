/*
 * Switches between the front end and the game when the logo is pressed, choosing the flow link by
 * whether the current location is Main.
 */
using UnityEngine;
using LitJson;

public class BottomLayer : MonoBehaviour
{
	public SceneLoader gameSceneLoader;
	
	private bool _gameSceneLoaded;
	
	void OnPressedLogo()
	{
		Debug.Log("logo pressed, location is: " + Facades<FlowFacade>.Instance.CurrentLocation);
		
		if (Facades<FlowFacade>.Instance.CurrentLocation == "Main")
		{
			OnFrontEndToGame();
		}
		else
		{
			OnGameToFrontEnd();
		}
	}

    private void OnFrontEndToGame()
	{
		// The scene loader is signalled at most once per component, so later presses from Main
		// only follow the Game link.
		if (!_gameSceneLoaded)
		{
			if (gameSceneLoader != null)
			{
				gameSceneLoader.SendMessage("OnSignal");
			}
			
			_gameSceneLoaded = true;
		}
			
		Facades<FlowFacade>.Instance.FollowLink("Game");
	}
	
	private void OnGameToFrontEnd()
	{
		Facades<FlowFacade>.Instance.FollowLink("FrontEnd");
	}
}
