using UnityEngine;
using LitJson;

public class ExteriorPlayerControlsLayer : ScreenBase 
{
	/// <summary>
	/// The full screen touch target of this layer. It's never visible but we can refresh itsx  information.
	/// Assigned in Unity Editor - Invis Button GUI Ed Object (Full Screen Touch Target)
	/// </summary>
	public GUIEd_Object _fullScreenButton;

	/// <summary>
	/// Reference to the avatar's exterior control scripty.
	/// </summary>
	private ExteriorPlayerControls _controls;

	/// <summary>
	/// False whenever no full-screen button has been assigned.
	/// </summary>
	public bool IsInteractive
	{
		get
		{
			return _fullScreenButton != null && _fullScreenButton.isReallyInteractive;
		}
	}

	#region Engine Hooks
	
	/// <summary>
	/// Awake this instance. 
	/// </summary>
	void Awake()
	{
		// Without a screen no callbacks are hooked, so the layer never looks up the avatar
		// controls.
		if(screen != null)
		{
			Debug.Log("[ExteriorPlayerControlsLayer] Setting up screen");
			
			screen.onLayerActivated = onScreenActivated;
			screen.onScreenDeactivated = onScreenDeactivated;
		}
	}

	#endregion

	#region Internal

	/// <summary>
	/// When the screen is activated, ensure we have a reference to the player's avatar controller and alert it.
	/// </summary>
	private void onScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		Debug.Log("[ExteriorPlayerControlsLayer] Activating");

		//Find our controller and alert it.
		if(YOWAPP_AvatarFacade.Instance != null)
		{
			GameObject go = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
			if(go != null)
			{
				// Cached here and left null when any lookup fails, so later clicks and
				// deactivation are then ignored.
				_controls = go.GetComponent<ExteriorPlayerControls>();
				if(_controls != null)
				{
					_controls.OnControlsLayerActivated(this);
				}
				else
				{
					Debug.LogWarning("[ExteriorPlayerControlsLayer] No avatar controls");
				}
			}
			else
			{
				Debug.LogWarning("[ExteriorPlayerControlsLayer] No avatar GameObject");
			}
		}
		else
		{
			Debug.LogWarning("[ExteriorPlayerControlsLayer] No avatar instance");
		}
	}

	/// <summary>
	/// When this screen is deactivated, alert the controller.
	/// </summary>
	private void onScreenDeactivated()
	{
		Debug.Log("[ExteriorPlayerControlsLayer] Deactivating");

		// A deactivation with no successful activation before it sends nothing to the controls.
		if(_controls != null)
		{
			//Make sure it knows we're going. It can then decide if it also needs to shutdown.
			_controls.OnControlsLayerDeactivated(this);

			//No longer talk to it - probably don't have to do this but let's be safe.
			_controls = null;
		}
	}

	/// <summary>
	/// [From GUI Editor] When the full screen button is clicked, alert the controller.
	/// </summary>
	private void onScreenClicked()
	{
		// Clicks that arrive before activation or after deactivation are dropped, because
		// _controls is null then.
		if(_controls != null)
		{
			_controls.OnControlsLayerClicked();
		}
	}
	#endregion
}
