using UnityEngine;
using System;

/// <summary>
/// Scroll-list button for one sticker. A release within 50 px of the press counts as a click, which
/// buys the sticker or opens a popup. Pressing an unlocked sticker and dragging above the button
/// places a copy in the scene.
/// </summary>
public class StickerButton : MonoBehaviour {
	public const float WIDTH = 100f;
	
	private Vector2 lastMousePress = Vector2.zero;
	
	public GUIEd_Object sticker;
	public GUIEd_Object label;
	public GUIEd_Object levelLabel;
	public GUIEd_Object levelIcon;
	public GUIEd_Object crystalsLabel;
	public GUIEd_Object crystalsIcon;
	public GUIEd_Object code;
	public GUIEd_Object timed;
	public GUIEd_Object panel;
	public GUIEd_Object stickerImage;
	public GUIEd_Object locked;
	public GUIEd_Object unlocked;
	public GUIEd_Object woodFrame;
	public GUIEd_Object videoButton;
	
	[HideInInspector]
	public StickerData.Environment environment;
	
	public StickerData stickerData;
	
	[HideInInspector]
	public GUIEd_Object guiObject;
	private StickerData.State _state;
	
	int refreshTimer;
	
	private bool isTrackingForDrag;
	
	private void Awake()
	{
		guiObject = gameObject.GetComponent<GUIEd_Object>();
		// Requires a GUIEd_Input on the same object. Without it, GetComponent returns null and
		// Awake throws.
		GetComponent<GUIEd_Input>().AddOnPressedCallback(new eventCallback(OnPressed));
		GetComponent<GUIEd_Input>().AddOnReleasedCallback(new eventCallback(OnReleased));
	}
	
	/// <summary>
	/// A missing pack or texture only logs a warning and leaves the image as it was. The rest of
	/// the setup still runs.
	/// </summary>
	public void Init( StickerData stickerData ) {
		this.stickerData = stickerData;
		TexturePack pack = TexturePackManager.GetPack( stickerData.texturePackName );
		if ( pack == null )
		{
			Debug.LogWarning( "Could not find pack " + stickerData.texturePackName );
		} else if ( !TexturePackManager.SetTexturePackOnObject( stickerImage, pack, stickerData.textureName ) )
		{
			Debug.LogWarning("STICKER NOT SET! "+stickerData.name+" = "+stickerData.texturePackName+" : "+stickerData.textureName);
		}
		if(this.levelLabel != null) {
			this.levelLabel.guiText = "" + stickerData.level;
		}
		if(this.crystalsLabel != null) {
			this.crystalsLabel.guiText = "" + stickerData.price;
		}
		bool isStickerOwned = StickerFacade.Instance.IsStickerOwned( stickerData.id );
		
		// Ownership overrides the data's state, so an owned sticker is always shown as UNLOCKED.
		this.state = isStickerOwned ? StickerData.State.UNLOCKED : stickerData.state;
		if( this.state == StickerData.State.TIMED || this.state == StickerData.State.CODE )
		{
			panel.visible = false;
			if( this.state == StickerData.State.TIMED )
			{
				if(label != null) {
					// Fractional days until liveDate. Once that date has passed this becomes
					// negative.
					this.label.guiText = (stickerData.liveDate - DateTime.Now).TotalDays.ToString();				
				}
				StickerbookScreen.Instance.SetTimedVisible(true);
			}
		}
	}
	
	/// <summary>
	/// Repeats Init's state logic without reloading the texture or the level and price labels.
	/// </summary>
	public void ResetState(StickerData stickerData){
		this.stickerData = stickerData;
		bool isStickerOwned = StickerFacade.Instance.IsStickerOwned( stickerData.id );
		
		this.state = isStickerOwned ? StickerData.State.UNLOCKED : stickerData.state;
		if( this.state == StickerData.State.TIMED || this.state == StickerData.State.CODE )
		{
			panel.visible = false;
			if( this.state == StickerData.State.TIMED )
			{
				if(label != null) {
					this.label.guiText = (stickerData.liveDate - DateTime.Now).TotalDays.ToString();				
				}
				StickerbookScreen.Instance.SetTimedVisible(true);
			}
		}
	}
	
	private void OnPressed(GUIEd_Object target)
	{
		// Store the click position. If the release is more than a certain distance from this, then we have drag-released.
		lastMousePress = Input.mousePosition;
		
		if (this.state == StickerData.State.UNLOCKED)
		{
			// Only unlocked stickers can be dragged out into the scene.
			isTrackingForDrag = true;
		}
	}
	

		
	private void Update() {
				
		// Used to update state on Code/Timed stickers.  We need this because when clicked, the stickers will have been
		// refreshed on the prior Update call, leading to the display not being right.
		if( refreshTimer > 0)
		{
			// Counts frames. Refresh runs once, on the Update that brings it to zero; the visible
			// setter sets 2, so that is the second Update after it.
			refreshTimer--;
			if (refreshTimer == 0)
			{
				Refresh();
			}
		}
		
		
		if (!isTrackingForDrag) {
			return;
		}
		
		// If the mouse is up, let's cancel drag tracking.
		if (!Input.GetMouseButton(0)) {
			isTrackingForDrag = false;
			return;
		}
		
		// We haven't moved off the button yet.
		if (Input.mousePosition.y <= Screen.height - guiObject.screenBounds.y) {
			return;
		} 
		
		// If we have too many already, we'll remove the first from view before adding a new one.
		if (StickerFacade.Instance.getNumStickersInEnviroment(environment) >= StickerFacade.MAX_STICKERS_PER_ENVIROMENT)
		{
			StickerFacade.Instance.removeFisrtStickerOfEnviroment(environment);
			return;
		}
		
		// Check if we have moved up a little and if we have:
		//  1. Add the sticker into the scene where the mouse currently is
		//  2. Start dragging the sticker
		
		Sticker sticker = StickerFacade.Instance.AddSticker(environment, stickerData, StickerbookScreen.Instance.scene.normMousePos, 0, false, false, true);
		sticker.StartDrag();
		
		// Stop the scrollable list for more dragging.
		if (StickerbookScreen.Instance.dragArea != null)
		{
			StickerbookScreen.Instance.dragArea.stopTracking();
		}

		// Cleared so one press places at most one sticker.
		isTrackingForDrag = false;
	}
	
	
	// Every OnPressed is followed by OnReleased.  So some checks we might need since each unlocked sticker in scroll has its own state
	private void OnReleased(GUIEd_Object target){
		// Releases are ignored while any popup is open.
		if (StickerbookScreen.Instance.IsPopupDisplaying()){
			return;
		}

		// If mouse didn't move, let's deal with the click. If it moved, possibly a drag.
		if (Mathf.Abs(lastMousePress.x - Input.mousePosition.x) > 50.0f || Mathf.Abs(lastMousePress.y - Input.mousePosition.y) > 50.0f) {
			return;
		}
		// tutorial overlay
		if (Tutorial.Instance != null && (Tutorial.Instance.IsActive) && Tutorial.Instance.IsFlagSet("BLOCK_ANIMAL_INFO_POPUP")){
			return;
		}
		
		if( this.state == StickerData.State.TIMED )
		{
			StickerbookScreen.Instance.SetTimedVisible(true);
		}
		else if( this.state == StickerData.State.CODE )
		{
			StickerbookScreen.Instance.stickerButtonEnteringCodeFor = this;
			StickerbookScreen.Instance.SetEnterCodeVisible(true);
		}
		else if( this.state == StickerData.State.UNLOCKED )
		{
			StickerbookScreen.Instance.ShowAnimalInfo( this.stickerData, false );
		}
		else if (StickerbookScreen.Instance.level < this.stickerData.level)
		{
			StickerbookScreen.Instance.SetNotEnoughLevelVisible( true );
		}
		else if (StickerbookScreen.Instance.crystals < this.stickerData.price)
		{
			StickerbookScreen.Instance.SetNotEnoughCrystalsVisible( true );
		}
		else
		{
			Ranger.Instance.SpendCrystals( this.stickerData.price, "Stickerbook" );
			
			StickerFacade.Instance.SetStickerOwned( this.stickerData.id, true );
			// Runs the state setter, which hides the lock, level and price elements and turns the
			// image white.
			this.state = StickerData.State.UNLOCKED;
			
			if( MenuBar.Instance != null )
			{
				MenuBar.Instance.setScoreData();
			}
			
			StickerbookScreen.Instance.ShowAnimalInfo( stickerData, true );
		} 
	}
	
	
	public bool visible
	{
		get
		{
			return guiObject.visible;
		}
		set
		{
			guiObject.visible = value;
			state = state; // use setter to put visibility on GUI elements ( in case state has 2 visibility states )
			Refresh();
			refreshTimer = 2; // frames to wait for
		}
	}
	
	// State has side effects!
	public StickerData.State state
	{
		get {
			return this._state;
		}
		set {
			this._state = value;
		
			// Every element is also gated on this.visible, so assigning state while hidden keeps
			// all of them hidden. The visible setter reassigns state for that reason.
			setVisible( code, value == StickerData.State.CODE && this.visible );
			setVisible( timed, value == StickerData.State.TIMED && this.visible );
			setVisible( unlocked, false );
			setVisible( panel, state != StickerData.State.TIMED && this.visible ); //if we are hiding the lock panel the woodframe needs to be hidden as well
			setVisible( woodFrame, state != StickerData.State.UNLOCKED && this.visible ); //setting the wood frame to visible on a hidden locked panel will cut off the wood frame edges
			// stickerData must be set before state is assigned, because its videoUrl is read here.
			setVisible( videoButton, value != StickerData.State.TIMED && this.visible && !String.IsNullOrEmpty(stickerData.videoUrl));
			
			setVisible( levelLabel, state == StickerData.State.LOCKED && this.visible );
			setVisible( levelIcon, state == StickerData.State.LOCKED && this.visible );
			
			setVisible( crystalsLabel, state == StickerData.State.LOCKED && this.visible );
			setVisible( crystalsIcon, state == StickerData.State.LOCKED && this.visible );
			
			
			if( this.visible )
			{
				// Anything not unlocked is drawn as a black silhouette. The colour is only applied
				// while visible.
				setColour( stickerImage, state == StickerData.State.UNLOCKED ? Color.white : Color.black );
			}
		}
	}

	public void Refresh()
	{
		stickerImage.Refresh( true );
	}

    /// <summary>
    /// Null targets are ignored, so optional elements may be left unassigned in the prefab.
    /// </summary>
    private void setColour( GUIEd_Object guiObject, Color newColour )
	{
		if( guiObject == null )
		{
			return;
		}
		guiObject.topLeft = newColour;
		guiObject.topRight = newColour;
		guiObject.bottomLeft = newColour;
		guiObject.bottomRight = newColour;
		guiObject.PollVertexColors();
	}

    private void setVisible( GUIEd_Object guiObject, bool isVisible )
	{
		if( guiObject == null )
		{
			return;
		}
		guiObject.visible = isVisible;
	}
	
	public void StickerRemoved()
	{
		
	}
	
	
}
