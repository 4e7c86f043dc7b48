/*
 * Drives a shared header and footer layer whose visible buttons depend on a layout string. The
 * string comes from the "menuLayout" entry of each activated location and defaults to "INFO".
 * Awake publishes the component through the static Instance and hooks layer activation and
 * refresh. Activation stores the layout, writes the Ranger's level and crystal counts into the
 * score texts and rebuilds the buttons. SetButtonLayout hides everything first, turns on the group
 * for the layout, then picks the login icon's caption from the sign-in state. Presses go through
 * onButtonPressed, which turns Hut and Hub links into login, logout or save links before following
 * them as global links.
 */
using LitJson;
using UnityEngine;

// ------------------------------------------------------------------------------------------
/**
 * MenuBar.cs
	Header and footer
 */
// ------------------------------------------------------------------------------------------
public class MenuBar : ScreenBase
{  
	public static MenuBar Instance;
	/// <summary>
	/// onButtonPressed ignores presses while this is false; each layer activation sets it back to
	/// true.
	/// </summary>
	public bool isMenuActive = true;
	
	public GUIEd_Object infoPartners;
	public GUIEd_Object infoParents;
	
	public GUIEd_Object iconAudioOn;
	public GUIEd_Object iconAudioOff;
	public GUIEd_Object iconHub;
	public GUIEd_Object iconLogin;
	
	public GUIEd_Object navHub;
	public GUIEd_Object navHelp;
	public GUIEd_Object navAudio;
	
	public GUIEd_Object scoreLevel;
	public GUIEd_Object scoreCrystals;
	public GUIEd_Object rangerLevel;
	public GUIEd_Object rangerCrystals;
	
	/// <summary>
	/// Remembers the last applied layout so that ReSetButtonLayout and onButtonPressed can reuse it
	/// without new location data.
	/// </summary>
	private string buttonLayout;

	#region Constants

	private const  string HUT_LINK			= "Hut";
	private const  string HUB_LINK			= "Hub";

	private const string LAYOUT_INFO		= "INFO";
	private const string LAYOUT_INFO_NAV	= "INFO_NAV";
	private const string LAYOUT_INFO_LOGIN	= "INFO_LOGIN";

	private const string LAYOUT_SCORES		= "SCORE";
	private const string LAYOUT_SCORES_NAV	= "SCORE_NAV";
	private const string LAYOUT_SCORES_HUB	= "SCORE_HUB";

	private const string LOCAL_KEY_LOGIN	= "Login";
	private const string LOCAL_KEY_LOGOUT	= "Logout";
	private const string LOCAL_KEY_SAVE 	= "Save";
	private const string LOCAL_KEY_PREFIX	= "Menubar/";
	#endregion Constants

	#region Implementation

	//Screen

	private void Awake()
	{
		Instance = this;
		screen.onLayerActivated = OnLayerActivated;
		screen.onRefresh = OnRefresh;
	}
	
	private void OnLayerActivated(LitJson.JsonData locationData, string link, LitJson.JsonData linkData)
	{
		this.buttonLayout = LAYOUT_INFO;
		// This local shadows the field of the same name; a null result leaves the INFO default in
		// place.
		LitJson.JsonData buttonLayout = locationData.TryGet("menuLayout");
		if (null != buttonLayout) {
			this.buttonLayout = (string) buttonLayout;
		} 

		setScoreData();
		SetButtonLayout(this.buttonLayout);

		isMenuActive = true;
	}

	private void OnRefresh()
	{
		setScoreData();
	}
	
	public void setScoreData()
	{
		if(Ranger.Instance != null)
		{
			// Concatenating with an empty string turns the numeric level and crystal values into
			// display text.
			setTextOnObject(this.scoreLevel,			string.Empty+Ranger.Instance.level);
			setTextOnObject(this.scoreCrystals,	string.Empty+Ranger.Instance.crystals);
		}
	}
	
	public void ReSetButtonLayout()
	{
		SetButtonLayout(this.buttonLayout);
	}
	
	private void SetButtonLayout(string buttonLayout)
	{
		// Because everything is hidden first, each case only has to turn on its own elements; an
		// unknown layout string falls through to default and leaves the whole bar hidden.
		HideAllButtons();

		switch (buttonLayout)
		{
			// INFO_NAV and INFO_LOGIN show the same elements and differ only in the login icon
			// caption chosen below.
			case LAYOUT_INFO_NAV:
		    case LAYOUT_INFO_LOGIN:
				if(navHub != null)
				{
					navHub.visible = true;
				}
				if(navHelp != null)
				{
					navHelp.visible = true;
				}
				if(navAudio != null)
				{
					navAudio.visible = true;
				}
				if(infoParents != null)
				{
					infoParents.visible = true;
				}
				
				// Shows exactly one of the two audio icons, matching the current mute state.
				SetMuteIcon(AudioFacade.Instance.muted);
			break;
					
			case LAYOUT_INFO:
				if(infoParents != null)
				{
					infoParents.visible = true;
				}
				break;

			case LAYOUT_SCORES_NAV:
			case LAYOUT_SCORES_HUB:
				if(navHub != null)
				{
					navHub.visible = true;
				}
				if(navHelp != null)
				{
					navHelp.visible = true;
				}
				if(navAudio != null)
				{
					navAudio.visible = true;
				}
				if(rangerLevel != null)
				{
					rangerLevel.visible = true;
				}
				if(rangerCrystals != null)
				{
					rangerCrystals.visible = true;
				}
				
				SetMuteIcon(AudioFacade.Instance.muted);
				break;
				
			case LAYOUT_SCORES:
				if(rangerLevel != null)
				{
					rangerLevel.visible = true;
				}
				if(rangerCrystals != null)
				{
					rangerCrystals.visible = true;
				}
				break;
				
			default:
				// Do nothing!
				break;
		}

		/*
		 * Login button could have different states, this decides what state it is in and what to do with this
		 *
		 * signed in 							= logout button
		 * signed out	   and login layout		= sign in button
		 * signed out 	   otherwise			= save button
		 */

		if(buttonLayout == LAYOUT_SCORES_HUB)
		{
			if(iconHub != null)
			{
				iconHub.visible = true;
			}
			if(iconLogin != null)
			{
				iconLogin.visible = false;
			}
		}
		else if(navHub != null && navHub.visible)
		{
			if(iconHub != null)
			{
				iconHub.visible = false;
			}
			if(iconLogin != null)
			{
				iconLogin.visible = true;

				// A missing facade is treated as signed out.
				if (Facades<WebServiceFacade>.Instance != null && Facades<WebServiceFacade>.Instance.IsSignedIn) 
				{
					setLocalTextOnObject(this.iconLogin, LOCAL_KEY_PREFIX + LOCAL_KEY_LOGOUT);
				} 
				else if(buttonLayout == LAYOUT_INFO_LOGIN)
				{
					setLocalTextOnObject(this.iconLogin, LOCAL_KEY_PREFIX + LOCAL_KEY_LOGIN);
				}
				else
				{
					setLocalTextOnObject(this.iconLogin, LOCAL_KEY_PREFIX + LOCAL_KEY_SAVE);
				}
			}
		}
	}
	
	public void HideAllButtons()
	{
		if(iconAudioOff != null)
		{
			iconAudioOff.visible = false;
		}
		if(iconAudioOn != null)
		{
			iconAudioOn.visible = false;
		}
		if(iconHub != null)
		{
			iconHub.visible = false;
		}
		if(iconLogin != null)
		{
			iconLogin.visible = false;
		}
		if(infoPartners != null)
		{
			infoPartners.visible = false;
		}
		if(infoParents != null)
		{
			infoParents.visible = false;
		}
		if(navHub != null)
		{
			navHub.visible = false;
		}
		if(navHelp != null)
		{
			navHelp.visible = false;
		}
		if(navAudio != null)
		{
			navAudio.visible = false;
		}
		if(rangerLevel != null)
		{
			rangerLevel.visible = false;
		}
		if(rangerCrystals != null)
		{
			rangerCrystals.visible = false;
		}
	}

	/// <summary>
	/// Destroying the objects and nulling the fields makes every null check in this class skip them
	/// from then on; with navHub gone, SetButtonLayout never reaches its login-icon branch.
	/// </summary>
	public void HideElementsForOfflineMode()
	{
		//Destroy some elements from the scene so that offline mode is clearly 'offline'
		if(navHub != null)
		{
			navHub.visible = false;
			Destroy(navHub.gameObject);
			navHub = null;
		}

		if(iconHub != null)
		{
			iconHub.visible = false;
			Destroy(iconHub.gameObject);
			iconHub = null;
		}

		if(iconLogin != null)
		{
			iconLogin.visible = false;
			Destroy(iconLogin.gameObject);
			iconLogin = null;
		}
	
		if (rangerLevel != null)
		{
			rangerLevel.visible = false;
			Destroy(rangerLevel.gameObject);
			rangerLevel = null;
		}
		
		if (rangerCrystals != null)
		{
			rangerCrystals.visible = false;
			Destroy(rangerCrystals.gameObject);
			rangerCrystals = null;
		}
	}
	
	private void SetMuteIcon(bool muteStatus)
	{
		if(iconAudioOff != null)
		{
			iconAudioOff.visible = muteStatus;
		}
		if(iconAudioOn != null)
		{
			iconAudioOn.visible = !muteStatus;
		}
	}

	private void onMute()
	{
		if(AudioFacade.Instance != null)
		{
			bool muteStatus = AudioFacade.Instance.muted;
			// Flips the mute flag, then reads it back so that the icons match whatever value the
			// facade now reports.
			AudioFacade.Instance.muted = !muteStatus;
			SetMuteIcon(AudioFacade.Instance.muted);
		}
	}

	//GUI Events
	private void onButtonPressed(string flow)
	{
		if(isMenuActive)
		{
			// Hut and Hub presses are rewritten by layout. With INFO_LOGIN and the user signed
			// out, "Hub" becomes "Login". With SCORE and the user signed in it becomes "Logout",
			// and signed out it becomes "Save". SCORE_HUB keeps the original link.
			if(flow == HUT_LINK || flow == HUB_LINK) {
				switch (buttonLayout) {
				case LAYOUT_SCORES_HUB:
					break;

				case LAYOUT_INFO_LOGIN:
					flow = Facades<WebServiceFacade>.Instance.IsSignedIn? LOCAL_KEY_LOGOUT : LOCAL_KEY_LOGIN;
					break;

				default:
					flow = Facades<WebServiceFacade>.Instance.IsSignedIn? LOCAL_KEY_LOGOUT : LOCAL_KEY_SAVE;
					break;
				}
			}
			
			Facades<FlowFacade>.Instance.FollowGlobalLink(flow);
		}
	}
	
	#endregion Implementation
}
