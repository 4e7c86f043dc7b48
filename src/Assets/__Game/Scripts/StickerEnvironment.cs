/*
 * Builds a horizontal strip of sticker buttons for one environment type from the facade's full
 * sticker list, then shows or hides that strip together with the placed stickers of the same type.
 * LoadStickerLibrary is a coroutine that finds this type's container and creates one button per
 * matching sticker. It places each button by its index times a padded width, initialises it, and
 * sizes the scrollable parent to fit. The enabled setter later toggles the environment, its
 * container, its placed stickers and its buttons, resetting the scroll position each time.
 * refreshStickers re-derives each button's state from ownership.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StickerEnvironment : MonoBehaviour {
	
	public StickerData.Environment type;
	
	private const string SCROLL_RIGHT = "Next";
	private const string SCROLL_LEFT = "Back";
	
	public List<StickerButton> stickerButtons = new List<StickerButton>();
	
	private GUIEd_Object stickerButtonsContainer;
	private GUIEd_Object guiObject;
	private GUIEd_Object draggableWindow;
	private GUIEd_Object scrollableObject;
	private ScrollableGUIObject scrollScript;

	private StickerButton stickerObject;
	
	private bool hasStickerLibraryBeenLoaded = false;
	private float autoScrollRate = 50;
	
	private List<StickerData> _stickerLibrary = new List<StickerData>();
	private float pixelWidthOfScrollArea = 0;
	
	public void Init(){ 
	}
	
	/// <summary>
	/// Yields one end-of-frame wait per added button, so creation is spread over frames; the loaded
	/// flag is set only when at least one sticker matched, so an environment with none repeats the
	/// scan on the next call.
	/// </summary>
	public IEnumerator LoadStickerLibrary(){
		if( !this.hasStickerLibraryBeenLoaded )
		{
			int numStickerInEnviroment = 0; // actual stickers available in the enviroment
			
			guiObject = gameObject.GetComponent<GUIEd_Object>();
			stickerButtonsContainer = this.GetContainer();
			scrollableObject = (GUIEd_Object)stickerButtonsContainer.parent;
			scrollScript = scrollableObject.GetComponent<ScrollableGUIObject>();
			scrollScript.Reset();
			draggableWindow = scrollScript._dragArea.GetComponent<GUIEd_Object>();
			// Keeps the width of the last added button, so the scroll width below assumes all
			// buttons share one width; with no matches it stays 0 and the scroll area gets width
			// 0.
			float stickerWidthWithPadding =0f;

			if(stickerButtonsContainer != null) {
				foreach( StickerData sticker in StickerFacade.Instance.allStickers )
				{
					if( sticker.environments.Contains( this.type ) )
					{
						_stickerLibrary.Add( sticker );

						// The suffix is the zero-padded index, e.g. DESERT_stickerButton03 for the
						// fourth match.
						GUIEd_Object stickerButton = stickerButtonsContainer.AddChild(StickerbookScreen.Instance.stickerButtonPrefab, this.type.ToString() + "_stickerButton" + numStickerInEnviroment.ToString("D2"));
						// Adds 10% padding: a 100-pixel button gives a 110-pixel step, so the
						// button at index 2 sits at xoffset 220.
						stickerWidthWithPadding = 	stickerButton.screenBounds.width *1.1f;
						stickerButton.xoffsetunit = MeasurementUnit.Pixels;
						stickerButton.xoffset = numStickerInEnviroment * stickerWidthWithPadding;	
						this.stickerObject = stickerButton.GetComponent<StickerButton>();	
							
						if( this.stickerObject.sticker != null )
						{
							this.stickerObject.sticker.name = this.type.ToString() + "_sticker" + numStickerInEnviroment.ToString("D2");
						}
						
						this.stickerObject.environment = this.type;
						this.stickerObject.Init( sticker );
						this.stickerButtons.Add( this.stickerObject );
						numStickerInEnviroment += 1;

						// Buttons start hidden and appear only when the environment is enabled
						// through setStickerButtonVisibility.
						stickerButton.visible = false;
						
						yield return new WaitForEndOfFrame();
					}
				} 
					
			   stickerButtonsContainer.visible = false;
			}
			else
			{
				Debug.LogWarning("StickerEnvironment: stickerButtonsContainer == null");
			}
			
			// For example, 12 buttons at 110 pixels give a 1320-pixel scrollable width.
			pixelWidthOfScrollArea = numStickerInEnviroment * stickerWidthWithPadding;
			scrollableObject.widthunit = MeasurementUnit.Pixels;
			scrollableObject.width = pixelWidthOfScrollArea;
			
			this.stickerButtonsContainer.visible = false;
			
			this.hasStickerLibraryBeenLoaded = this._stickerLibrary.Count > 0;
			
			if( !this.hasStickerLibraryBeenLoaded )
			{
				Debug.LogError( "StickerEnviroment: No stickers found for type [" + this.type + "]." );
			}
		}
	}
		
	/// <summary>
	/// Re-applies each button's own sticker data, so a sticker owned since loading switches its
	/// button to UNLOCKED and the overlays follow.
	/// </summary>
	public void refreshStickers() {
		for (int i = 0 ; i < stickerButtons.Count; i++){
			stickerButtons[i].ResetState(stickerButtons[i].stickerData);
		}
	}
	
	/*
	 * setters/getters
	 */
	
	public bool enabled 
	{
		// Declared with the name of Behaviour.enabled, it hides it: through a StickerEnvironment
		// reference it changes only GUI visibility, not whether Unity runs the component. Reads
		// false, and ignores writes, until LoadStickerLibrary has cached guiObject.
		get 
		{
			if( this.guiObject == null )
			{
				return false;
			}
			return this.guiObject.visible;
		}
		
		set
		{
			if( this.guiObject == null )
			{
				return;
			}
			
			this.guiObject.visible = value;
			
			setStickerButtonVisibility( value );
		}
	}
	
	/// <summary>
	/// Each button's visible setter re-applies its state and schedules a delayed image refresh, so
	/// every toggle repeats that work for all buttons.
	/// </summary>
	private void setStickerButtonVisibility( bool value )
	{	
		// reset related button scroll position
		scrollScript.Reset();
		stickerButtonsContainer.visible = value;

		// do the actual work ==========
		
		// show sticker bought
		foreach( Sticker stickerPlaced in StickerFacade.Instance.stickersPlaced )
		{
			if( stickerPlaced.environment == this.type )
			{
				stickerPlaced.visible = value;
			}
		}
		
		foreach( StickerButton stickerButton in stickerButtons )
		{
			if( stickerButton == null )
			{
				continue;
			}
			
			if( value )
			{ 
				stickerButton.visible = true;
			}
			else
			{
				stickerButton.visible = false;
			}			
		}

	}
	
	/*
		Scrolls content to left or right.
	*/
	public void ContentScroll(string direction){
		// Does nothing before the library is loaded, since scrollScript is assigned only there;
		// "Back" gives +50 on x, and any other string, "Next" included, gives -50.
		if (this.scrollScript != null) {
			Vector2 velocity = Vector2.zero;
			
			if (direction == SCROLL_LEFT) {
				velocity.x = this.autoScrollRate;
			} else {
				velocity.x = -this.autoScrollRate;
			}
						
			this.scrollScript.ScrollWithVelocity(velocity);
		}
	}
	
	
	/*
	 * other private methods
	 */
	private GUIEd_Object GetContainer( )
	{
		// Any type not listed falls back to the desert container.
		switch( this.type )
		{
		case StickerData.Environment.DESERT: 		return StickerbookScreen.Instance.container_DESERT;
		case StickerData.Environment.RAINFOREST: 	return StickerbookScreen.Instance.container_RAINFOREST;
		case StickerData.Environment.SWAMP: 		return StickerbookScreen.Instance.container_SWAMP;
		case StickerData.Environment.TREETOPS: 		return StickerbookScreen.Instance.container_TREETOPS;
		case StickerData.Environment.WATERWAY: 		return StickerbookScreen.Instance.container_WATERWAY;
		case StickerData.Environment.WOODS: 		return StickerbookScreen.Instance.container_WOODS;
		}
		
		return StickerbookScreen.Instance.container_DESERT;
	}

}
