/*
 * Builds a scrollable list of partner entries from the partners facade, creating the whole list
 * three times in a row, one entry under another, and fills in partner images as their downloads
 * finish. Activation scales the static content height once, then either resets the scroll of an
 * already built list or tries to build it. If the facade has not loaded, a spinner shows and
 * Update builds the list on the first frame the data is ready. Once nothing is pending, Update
 * polls each partner's image downloader and copies a finished texture into all three copies of
 * that partner's entry, fitted inside the image slot.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// ------------------------------------------------------------------------------------------
/**
 * PartnersScreen.cs
	Lists the partners in a scrollable window, repeated three times so the list can be scrolled through
 */
// ------------------------------------------------------------------------------------------
public class PartnersScreen : ScreenBase
{

	public GUIEd_Object StaticContent;
	public GUIEd_Object StaticTitle;
	public GUIEd_Object StaticButton;
	
	public GUIEd_Object LoadSpinner;
	
	public GUIEd_Object contentDisplayPrefab;
	
	public GUIEd_Object contentDisplayAnchor;

	public GUIEd_Object draggableWindow;

	public ScrollableGUIObject scrollableGUIObjectRef;
	private GUIEd_Object scrollableContentFrame;

	public float elementSpacing;

	private bool _initialised = false;

	/// <summary>
	/// Maps a partner id to its first-cycle display only; updateDownloader uses membership here to
	/// know a partner's entries exist and finds all three copies by name.
	/// </summary>
	private Dictionary<string, GUIEd_Object> _listContentCreated = new Dictionary<string, GUIEd_Object>();

	public float autoScrollRate = 1.0f;
	private bool waitingForDownload = false;

	/// <summary>
	/// Scratch bounds, rewritten at the start of every DisplayImage call.
	/// </summary>
	private Rect maxImageBounds = new Rect(0, 0, 0, 0);

	/// <summary>
	/// Makes the StaticContent height adjustment run on the first activation only.
	/// </summary>
	private bool _setup = true;

	#region Constants

	private const string SCROLL_UP              = "Up";
	private const string SCROLL_DOWN            = "Down";
	
	#endregion Constants

	// ------------------------------------------
	// At scene start
	private void Awake()
	{
		this.screen.onScreenActivated = this.OnScreenActivated;
		this.scrollableContentFrame = scrollableGUIObjectRef.gameObject.GetComponent<GUIEd_Object>();

		_setup = true;
	}

	private void ContentScroll( string direction )
	{
		if( scrollableGUIObjectRef != null )
		{			
			Vector2 velocity = Vector2.zero;
			if( direction == SCROLL_UP )
			{
				velocity.y = autoScrollRate;
			}
			else
			{
				// Any direction other than "Up" gives a downward velocity of the same size.
				velocity.y = -autoScrollRate;
			}
			scrollableGUIObjectRef.ScrollWithVelocity(velocity);
		}
	}

	void SetUpContent()
	{
		// When the data is not loaded nothing is built and _initialised stays false, so a later
		// activation or the Update poll tries again.
		if( Facades<PartnersFacade>.Instance._pLoaded == true )
		{
			scrollableGUIObjectRef.Reset();

			Debug.Log (this._listContentCreated.Count +" were created");

			float yOffset = 0;

			this._listContentCreated = new Dictionary<string, GUIEd_Object>();

			for (int cycles = 0; cycles < 3; cycles++)
			{
				foreach (PartnerVO someData in Facades<PartnersFacade>.Instance.partners)
				{
					Debug.Log("Results: AddChild -- instantiate display for this content");
					// The child name "ListContent_<id>_<cycle>" is how updateDownloader finds each
					// copy later; a repeated partner id would make Dictionary.Add throw on its
					// second first-cycle entry.
					GUIEd_Object newDisplay = contentDisplayAnchor.AddChild(contentDisplayPrefab, "ListContent_" + someData.id + "_" + cycles);
	
					// Entries stack on a running offset: each adds its own height plus spacing
					// scaled by 0.01. With heights of 0.2 and spacing 5, the offsets run 0, 0.25,
					// 0.5 and so on.
					newDisplay.yoffset = yOffset;
					yOffset += newDisplay.height;
					yOffset += (elementSpacing * 0.01f);
	
					newDisplay.visible = true;
	
					ContentDisplay contentDisplay = newDisplay.GetComponent<ContentDisplay>();
					contentDisplay.bodyText.textid = someData.body;
					contentDisplay.titleText.textid = someData.title;
					contentDisplay.urlText.textid = someData.url;
					
					if (cycles == 0)
					{
						this._listContentCreated.Add(someData.id, newDisplay);
					}
				}
			}
			// Adds one final gap; the frame height is then at least the window height, so a short
			// list still fills the draggable window.
			yOffset += (elementSpacing * 0.01f);
			Debug.Log("yOffset=" + yOffset + ", draggableWindow.height=" + draggableWindow.height);
			this.scrollableContentFrame.heightunit = MeasurementUnit.Pixels;
			this.scrollableContentFrame.height		= Mathf.Max(yOffset, draggableWindow.height);
			_initialised = true;
		}
	}
	
    private void OnScreenActivated(LitJson.JsonData locationData, string link, LitJson.JsonData linkData)
	{
		if( _setup == true )
		{
			// Scales a base of 32 with screen height against 600; a 1200-pixel-high screen gives
			// 64.
			StaticContent.height = 32.0f * (Screen.height/600.0f);
			StaticContent.Refresh(true);
			_setup = false;
		}
		if( _initialised == true )
		{
			// An already built list is only scrolled back to its start, not rebuilt.
			scrollableGUIObjectRef.Reset();
		}
		else
		{
			SetUpContent();
		}
		
		// waitingForDownload lets Update build the list as soon as the facade reports its data
		// loaded.
		if(Facades<PartnersFacade>.Instance._pLoaded == false)
		{
			waitingForDownload = true;
			
			LoadSpinner.visible = true;
		}
		else
		{
			waitingForDownload = false;
			
			LoadSpinner.visible = false;
		}
    }
	
	void Update()
	{		
		if(waitingForDownload && Facades<PartnersFacade>.Instance._pLoaded)
		{
			waitingForDownload = false;
			LoadSpinner.visible = false;
			SetUpContent();
		}
		// Images are polled only when no data download is pending.
		if(!waitingForDownload)
		{
			updateDownloader();
		}
	}
	
	private void updateDownloader()
	{
		foreach (PartnerVO partner in Facades<PartnersFacade>.Instance.partners)
		{
			// Partners without a downloader or without built entries are skipped, and their
			// downloader is kept, so they are checked again on later frames.
			if (partner.imageDownloader == null || !this._listContentCreated.ContainsKey(partner.id)) 
			{
				//nothing found to update
			} 
			else if(partner.imageDownloader.isDone)
			{
				if(partner.imageDownloader.error == null)
				{
					partner.image = partner.imageDownloader.texture;

					// Names the texture after the URL's last path segment, so ".../img/logo.png"
					// gives "logo.png"; with no slash, LastIndexOf returns -1 and the whole URL is
					// used.
					partner.image.name = partner.imageDownloader.url.Substring(partner.imageDownloader.url.LastIndexOf("/") + 1);

					for (int cycles = 0; cycles < 3; cycles++)
					{
						DisplayImage(contentDisplayAnchor.GetGUIObject("ListContent_" + partner.id + "_" + cycles).GetComponent<ContentDisplay>().imageURL, partner);
					}
					
				}
				else
				{
					Debug.LogWarning("Partner: Image downloading failed!");
				}
				// Cleared after success or failure, so each finished download is handled exactly
				// once.
				partner.imageDownloader = null;
			}
		}
	}
	
	private void DisplayImage(GUIEd_Object tmpImage, PartnerVO partner)
	{
		// The bounds come from the image object's current pixel size, taken before any resizing.
		maxImageBounds.y		 	= tmpImage.pixelHeight;
		maxImageBounds.height 		= tmpImage.pixelHeight;
		maxImageBounds.width 		= tmpImage.pixelWidth;
		
		// Without a texture the slot keeps its size and nothing is drawn.
		if (partner.image == null)
		{
			return;
		}
		
		float originalImageWidth = partner.image.width;
		float originalImageHeight = partner.image.height;
		float imageAspectRatio = originalImageWidth / originalImageHeight;
		float maxBoundAspecRatio = maxImageBounds.width / maxImageBounds.height;
		float imageScale = 0.0f;
		
		// Fits the image inside the slot while keeping its aspect ratio. A 200×100 slot (ratio 2)
		// and a 100×100 image (ratio 1) scale by height, 100/100 = 1, giving 100×100. A 400×100
		// image (ratio 4) scales by width, 200/400 = 0.5, giving 200×50.
		if(maxBoundAspecRatio > imageAspectRatio)
		{
			imageScale = maxImageBounds.height / originalImageHeight;
		}
		else
		{
			imageScale = maxImageBounds.width / originalImageWidth;
		}
		
		// Flooring keeps the scaled size from rounding up past the slot bounds.
		tmpImage.pixelWidth	 = Mathf.FloorToInt(originalImageWidth  * imageScale);
		tmpImage.pixelHeight = Mathf.FloorToInt(originalImageHeight * imageScale);
		
		tmpImage.PollBounds();
		
		changeGUIObjectTexture(tmpImage, partner.image);
		tmpImage.UpdateNodeValues();
	}
	
	private void onBackPressed()
	{
		Debug.Log("FLOW CurrentLocation=" + Facades<FlowFacade>.Instance.CurrentLocation);
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}
}
