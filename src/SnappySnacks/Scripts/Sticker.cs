/*
 * A placeable sticker on the sticker-book scene. Init textures it from a texture pack, scales it
 * to the screen width against 1024, and places it from a normalised scene position, a rotation and
 * flips; WriteJson writes those same values. Update handles the mouse: a press on the sticker
 * starts a drag that follows the mouse only after it has moved 2 units. A release with any edge
 * outside the scene removes the sticker and tells the matching sticker buttons. Handle hit tests
 * use static offsets and angles measured once from the first sticker initialised, and every
 * sticker shares them.
 */
using UnityEngine;
using LitJson;

public class Sticker : MonoBehaviour
{
	/// <summary>
	/// Radii in screen pixels, compared against MouseDistFromObject for the handles and the sticker
	/// body.
	/// </summary>
	const float HANDLE_RADIUS = 50f;
	const float DRAG_RADIUS = 37f;
	/// <summary>
	/// The mouse must move this far before the sticker follows, so a plain tap leaves it where it
	/// is.
	/// </summary>
	const float DRAG_REGISTER_DIST = 2f;
	
	public GUIEd_Object handle_FlipVertical;
	public GUIEd_Object handle_FlipHorizontal;
	public GUIEd_Object handle_Rotate;
	public GUIEd_Object handle_Container;

	public StickerData.Environment environment;
	
	/// <summary>
	/// Shared by every sticker; filled once by the first Init.
	/// </summary>
	static float initHandleAngle_FlipVertical = 0;
	static float initHandleDist_FlipVertical;
	static float initHandleAngle_FlipHorizontal;
	static float initHandleDist_FlipHorizontal;
	static float initHandleAngle_Rotate;
	static float initHandleDist_Rotate;
	
	[HideInInspector]
	public GUIEd_Object guiObject;
	
	bool isPressed;
	Vector3 dragStartPos;
	Vector3 dragStartPosMouse;
	
	public StickerData stickerData;

	bool isRotating;
	float rotateStartAngle;
	float rotateStartMouseAngle;
	
	static bool hasGotOffsets;
	static float offsetX;
	static float offsetY;
	
	bool hasRegisteredDrag;
	
	void Awake()
	{
		guiObject = gameObject.GetComponent<GUIEd_Object>();
	}
	
	public void Init( StickerData.Environment environment, StickerData stickerData, Vector2 normPosition, float rotation, bool isFlippedVertical, bool isFlippedHorizontal )
	{
		guiObject = gameObject.GetComponent<GUIEd_Object>();
		
		TexturePack pack = TexturePackManager.GetPack( stickerData.texturePackName );
		if( pack == null ) Debug.LogWarning("Could not find pack " + stickerData.texturePackName);
		else if ( !TexturePackManager.SetTexturePackOnObject( guiObject, pack, stickerData.textureName ) )
		{
			Debug.LogWarning("STICKER NOT SET! " + stickerData.name + " = " + stickerData.texturePackName + " : " + stickerData.textureName);
		}
		
		if( !hasGotOffsets )
		{
			hasGotOffsets = true;
			
			// The distance from the screen centre to the first sticker's centre, applied as
			// xoffset and yoffset to every sticker.
			offsetX = Screen.width * 0.5f - guiObject.screenBounds.center.x;
			offsetY = Screen.height * 0.5f - guiObject.screenBounds.center.y;
			
			GetRotationAndDist( handle_FlipVertical, out initHandleAngle_FlipVertical, out initHandleDist_FlipVertical );
			GetRotationAndDist( handle_FlipHorizontal, out initHandleAngle_FlipHorizontal, out initHandleDist_FlipHorizontal );
			GetRotationAndDist( handle_Rotate, out initHandleAngle_Rotate, out initHandleDist_Rotate );
		}
		
		// Example: a 768-wide layout gives 0.75, so a 100-unit sticker becomes 75.
		var scale = Facades<GUILayoutFacade>.Instance.ScreenWidth / 1024f;
		guiObject.xoffset = offsetX;
		guiObject.yoffset = offsetY;
        guiObject.width *= scale;
		guiObject.height *= scale;
		
		handlesVisible = false;	
		
		this.environment = environment;
		this.stickerData = stickerData;
		// These setters read the scene's screen bounds, so the scene must exist when Init runs.
		this.normPosition = normPosition;
		this.rotation = rotation;
		this.isFlippedVertical = isFlippedVertical;
		this.isFlippedHorizontal = isFlippedHorizontal;
	}

	/// <summary>
	/// Flips are written as 1/0, rotation as z degrees, and x/y as fractions of the scene bounds
	/// taken from normPosition.
	/// </summary>
	public void WriteJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		
		if (stickerData != null)
		    writer.WriteValue("stickerID", stickerData.id.ToString());
		else
		    Debug.LogError("No stickerData, so no stickerID");

		writer.WriteValue("environment", environment.ToString());
		writer.WriteValue("flipH", isFlippedHorizontal ? 1 : 0);
		writer.WriteValue("flipV", isFlippedVertical ? 1 : 0);
		writer.WriteValue("r", (double)rotation);
		writer.WriteValue("x", (double)normPosition.x);
		writer.WriteValue("y", (double)normPosition.y);
		
		writer.WriteObjectEnd();
	}

	
	void GetRotationAndDist( GUIEd_Object obj, out float angle, out float dist )
	{
		// The y difference is reversed, centre minus handle, so the angle counts y upward;
		// MouseDistFromObject undoes this by subtracting the sine.
		angle = Mathf.Atan2( guiObject.screenBounds.center.y - obj.screenBounds.center.y, obj.screenBounds.center.x - guiObject.screenBounds.center.x );
		dist = Mathf.Sqrt( Mathf.Pow( obj.screenBounds.center.x - guiObject.screenBounds.center.x, 2f ) + Mathf.Pow( obj.screenBounds.center.y - guiObject.screenBounds.center.y, 2f ) );
	}
	
	void Update()
	{
		if( guiObject == null || !guiObject.visible ) return;
		
		// A press counts only while the sticker is interactive; clickedOnButton records whether it
		// landed on any part.
		if( Input.GetMouseButtonDown(0) && guiObject.isReallyInteractive )
		{
			clickedOnButton = isMouseOver_Any;
			if( isMouseOver_Sticker ) StartDrag();
		}
			
		if( Input.GetMouseButtonUp(0) )
		{
			if (!clickedOnButton && !isMouseOver_Any)
				handlesVisible = false;
				
			// Runs for every visible sticker on each mouse release, not only the pressed one, so
			// the out-of-scene check covers all of them.
			StopDrag( isPressed );
			isRotating = false;
			if (clickedOnButton)
				StickerFacade.Instance.markedForSave = true;
		}
		
		if( isPressed )
		{
			if( !hasRegisteredDrag && Vector3.Distance( StickerbookScreen.Instance.mousePos, dragStartPosMouse ) >= DRAG_REGISTER_DIST )
			{
			    hasRegisteredDrag = true;
			}
								
			// The sticker moves by the mouse's offset from where the drag began, so grabbing it
			// off-centre does not make it jump.
			if( hasRegisteredDrag ) position = dragStartPos + (StickerbookScreen.Instance.mousePos - dragStartPosMouse);
		}
	}
	
	void OnFlipVerticalPressed()
	{
	}
	
	void OnFlipHorizontalPressed()
	{
	}
	
	void OnRotatePressed()
	{
	}
	
	public void StartDrag()
	{
		dragStartPos = transform.position;
		dragStartPosMouse = StickerbookScreen.Instance.mousePos;
		isPressed = true;
		clickedOnButton = true;
	}
	
	void StopDrag( bool wasDragging )
	{
		// Any edge past the scene bounds removes the sticker. Buttons are matched by reference to
		// the same StickerData instance.
		if (guiObject.screenBounds.xMin < StickerbookScreen.Instance.scene.guiObject.screenBounds.xMin || guiObject.screenBounds.xMax > StickerbookScreen.Instance.scene.guiObject.screenBounds.xMax || guiObject.screenBounds.yMin < StickerbookScreen.Instance.scene.guiObject.screenBounds.yMin || guiObject.screenBounds.yMax > StickerbookScreen.Instance.scene.guiObject.screenBounds.yMax)
		{
			StickerFacade.Instance.RemoveSticker( this );
			
			foreach ( StickerButton button in StickerbookScreen.Instance.scene.currEnvironment.stickerButtons )
			{
				if( (object)button.stickerData == (object)stickerData ) button.StickerRemoved();
			}
			return;
		}
		else if (wasDragging && Tutorial.Instance != null && Tutorial.Instance.IsActive && Tutorial.Instance.IsFlagSet("ADVANCE_FLOW_ON_STICKER_PLACED"))
		{
		    Tutorial.Instance.AdvanceFlow("TutorialNext");
		}

		hasRegisteredDrag = false;
		isPressed = false;
	}
	
	float mouseAngle
	{
		get
		{
			// Atan2(dx, dy) measures the angle from the +y axis toward +x, in degrees.
			return Mathf.Atan2( StickerbookScreen.Instance.mousePos.x - transform.position.x, StickerbookScreen.Instance.mousePos.y - transform.position.y ) * Mathf.Rad2Deg;
		}
	}
	
	/// <summary>
	/// Finds the point dist pixels from the centre at angle plus the current z rotation, then
	/// returns the mouse's distance from it. Mouse y is flipped with Screen.height - y. With angle
	/// and dist both 0 the point is the sticker centre: a mouse 30 px to the right gives 30, within
	/// DRAG_RADIUS.
	/// </summary>
	float MouseDistFromObject( float angle, float dist )
	{
		// Assuming the 0,0 points are at the top left corner of the screen
		float xdist = Input.mousePosition.x - (guiObject.screenBounds.center.x + Mathf.Cos( angle + transform.eulerAngles.z*Mathf.Deg2Rad ) * dist);
		float ydist = (Screen.height - Input.mousePosition.y) - (guiObject.screenBounds.center.y - Mathf.Sin( angle + transform.eulerAngles.z*Mathf.Deg2Rad ) * dist);
		return Mathf.Sqrt( xdist*xdist + ydist*ydist );
	}
	
	bool handlesVisible
	{
		get{return _handlesVisible;}
		set
		{
			_handlesVisible = false;
			handle_Container.visible = false;
			handle_FlipVertical.visible = false;
			handle_FlipHorizontal.visible = false;
			handle_Rotate.visible = false;
		}
	}
	
	public bool visible
	{
		get { return guiObject.visible; }
		set
		{
			guiObject.visible = value;
			handlesVisible = false;
		}
	}

	
	bool isMouseOver_Sticker
	{
		get { return MouseDistFromObject( 0, 0 ) <= DRAG_RADIUS; }
	}
	
	bool isMouseOver_FlipVertical
	{
		get { return MouseDistFromObject( initHandleAngle_FlipVertical, initHandleDist_FlipVertical ) <= HANDLE_RADIUS; }
	}
	
	bool isMouseOver_FlipHorizontal
	{
		get { return MouseDistFromObject( initHandleAngle_FlipHorizontal, initHandleDist_FlipHorizontal ) <= HANDLE_RADIUS; }
	}
	
	bool isMouseOver_Rotate
	{
		get { return MouseDistFromObject( initHandleAngle_Rotate, initHandleDist_Rotate ) <= HANDLE_RADIUS; }
	}
	
	bool isMouseOver_Any
	{
		get { return isMouseOver_Sticker || isMouseOver_FlipVertical || isMouseOver_FlipHorizontal || isMouseOver_Rotate; }
	}
	
	bool isFlippedVertical
	{
		// Flips are stored as a negative image scale on that axis: -1 is flipped and 1 is normal.
		get { return guiObject.imagescaley == -1; }
		set { guiObject.imagescaley = value ? -1 : 1; }
	}
	
	bool isFlippedHorizontal
	{
		get { return guiObject.imagescalex == -1; }
		set { guiObject.imagescalex = value ? -1 : 1; }
	}
	
	float rotation
	{
		get { return transform.eulerAngles.z; }
		set { transform.eulerAngles = Vector3.forward * value; }
	}
	
	Vector2 position
	{
		get { return new Vector2( transform.position.x, transform.position.y ); }
		set{ transform.position = new Vector3( value.x, value.y ); }
	}
	
	/// <summary>
	/// The transform is centred on the screen, so adding half the screen size gives pixel
	/// coordinates, which are then scaled into the scene bounds. Example: width 1024, scene xMin
	/// 112 and width 800, position.x 0 gives (512 − 112)/800 = 0.5. The setter is the inverse: −512
	/// + 112 + 400 = 0.
	/// </summary>
	Vector2 normPosition
	{
		get
		{
			return new Vector2( ( Screen.width * 0.5f + position.x - StickerbookScreen.Instance.scene.guiObject.screenBounds.xMin ) / StickerbookScreen.Instance.scene.guiObject.screenBounds.width,
			                    ( Screen.height * 0.5f - position.y - StickerbookScreen.Instance.scene.guiObject.screenBounds.yMin ) / StickerbookScreen.Instance.scene.guiObject.screenBounds.height );
		}
		set
		{
			position = new Vector2( -Screen.width * 0.5f + StickerbookScreen.Instance.scene.guiObject.screenBounds.xMin + StickerbookScreen.Instance.scene.guiObject.screenBounds.width * value.x,
					                 Screen.height * 0.5f - StickerbookScreen.Instance.scene.guiObject.screenBounds.yMin - StickerbookScreen.Instance.scene.guiObject.screenBounds.height * value.y );
		}
	}
	
	bool _handlesVisible;
	
	private bool clickedOnButton;
}
