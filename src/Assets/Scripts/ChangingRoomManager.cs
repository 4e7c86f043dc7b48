/*
 * Runs a changing room where two colour wheels edit an avatar's colours: the left wheel picks a
 * skin tone and the right wheel picks a colour for whichever property key is held in
 * lastKeyChanged. startInstantly or startNormally gets avatar info from YOWAPP_AvatarFacade, gives
 * each wheel its callback and palette, then snaps both wheels to the avatar's current colours.
 * When a wheel's index changes, its callback writes the selected palette entry back into the
 * matching avatar property. clearRoom releases the spawned avatar object. ClothingColours and
 * SkinTones hold the static palettes the wheels step through.
 */
using UnityEngine;

public class ChangingRoomManager : MonoBehaviour
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so it is null before Start and after this object is
	/// destroyed.
	/// </summary>
	public static ChangingRoomManager Instance;
	public WheelManager leftWheel;
	public WheelManager rightWheel;
	public Transform avatarStandingPosition;
	public YOWAPP_AvatarInfo playerAvatarCopy;
	public GameObject rightIconQuad;
	public Renderer rightIconRenderer;
	public Material[] rightQuadMaterials;
	
	/// <summary>
	/// Key the right wheel was last snapped for; snapRightWheelToColourIndex compares it with
	/// lastKeyChanged to skip redundant resets.
	/// </summary>
	public string lastSnapKey = string.Empty;
	/// <summary>
	/// Avatar property key the right wheel currently edits. It also chooses the right icon material
	/// and the palette loaded onto the right wheel.
	/// </summary>
	public string lastKeyChanged = string.Empty;
	
	/// <summary>
	/// One-shot flag set by startInstantly so Update calls refreshAvatar once, on the next frame
	/// with an avatar present.
	/// </summary>
	private bool doRefresh;
	
	private void OnDestroy()
	{
		Instance = null;
	}
	
	private void Start()
	{
		Instance = this;
		
		// Both keys start on "topColour", so the first right-wheel snap compares like with like.
		lastKeyChanged = "topColour";
		lastSnapKey = "topColour";
		
		// Material index 1 matches the "topColour" case in snapRightWheelToColourIndex.
		setRightQuadIndex(1);
	}
	
	/// <summary>
	/// Finds the renderer in rightIconQuad's children on first use and caches it. It returns
	/// quietly if there is no quad or no renderer. index must lie within rightQuadMaterials.
	/// </summary>
	private void setRightQuadIndex(int index)
	{
		if (rightIconRenderer==null)
		{
			if (rightIconQuad == null)
			{
				return;
			}
			
			rightIconRenderer = rightIconQuad.GetComponentInChildren<Renderer>();
			
		}
		
		if (rightIconRenderer == null)
		{
			return;
		}
		
		rightIconRenderer.material = rightQuadMaterials[index];
	}
	
	/// <summary>
	/// Releases any active instance of the player's avatar and works on the info from
	/// getCopyOfCurrentPlayersAvatarInfo. It spawns that avatar at the standing position, snaps
	/// both wheels, and flags a refresh for the next Update.
	/// </summary>
	public void startInstantly()
	{
		Debug.Log("Starting Changing Room.");
		
		if (YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
		{
			Debug.Log("Deactivating player avatar.");
			YOWAPP_AvatarFacade.Instance.releaseCurrentPlayersAvatar();
		}
		
		playerAvatarCopy = (YOWAPP_AvatarInfo)YOWAPP_AvatarFacade.Instance.getCopyOfCurrentPlayersAvatarInfo();
		
		if (leftWheel!=null)
		{
			leftWheel.onColourChangeCallback = OnLeftWheelColourChange;
			// The targetColourIndex setter clamps against the wheel's existing colourArray, so the
			// wheel must already hold a palette here. The setter also switches the wheel to
			// A_TO_B.
			leftWheel.targetColourIndex = playerAvatarCopy.getIntProperty("skinColour");
			leftWheel.setColourArray(SkinTones.colours);
			
		}
		
		if (rightWheel!=null)
		{
			rightWheel.onColourChangeCallback = OnRightWheelColourChange;
			rightWheel.targetColourIndex = playerAvatarCopy.getIntProperty("topColour");
			rightWheel.setColourArray(ClothingColours.tShirtsAndHoodies);
		}
		
		if (avatarStandingPosition!=null)
		{
			playerAvatarCopy.spawnGameObject(avatarStandingPosition.position, avatarStandingPosition.rotation);
		}
		
		// The right snap runs first. It reads lastKeyChanged and may replace the right palette
		// that was just assigned with the one for that key.
		snapRightWheelToColourIndex();
		snapLeftWheelToColourIndex();
		
		doRefresh = true;
		
	}
	
	/// <summary>
	/// If the player's avatar already has an active instance, its current info is used as it is,
	/// not copied or respawned. Otherwise a copy is spawned at the standing position. Unlike
	/// startInstantly, no refresh is flagged.
	/// </summary>
	public void startNormally()
	{
		Debug.Log("Starting Changing Room.");
		
		
		
		if (YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
		{
			playerAvatarCopy =(YOWAPP_AvatarInfo)YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo();
		}
		else
		{
			playerAvatarCopy = (YOWAPP_AvatarInfo)YOWAPP_AvatarFacade.Instance.getCopyOfCurrentPlayersAvatarInfo();
			playerAvatarCopy.spawnGameObject(avatarStandingPosition.position,avatarStandingPosition.rotation); 
		}
		
		
		if (leftWheel!=null)
		{
			leftWheel.onColourChangeCallback = OnLeftWheelColourChange;
			leftWheel.targetColourIndex = playerAvatarCopy.getIntProperty("skinColour");
			leftWheel.setColourArray(SkinTones.colours);
			
		}
		
		if (rightWheel!=null)
		{
			rightWheel.onColourChangeCallback = OnRightWheelColourChange;
			rightWheel.targetColourIndex = playerAvatarCopy.getIntProperty("topColour");
			rightWheel.setColourArray(ClothingColours.tShirtsAndHoodies);
		}
		
		snapRightWheelToColourIndex();
		snapLeftWheelToColourIndex();
	}
	
	/// <summary>
	/// Does nothing when no avatar has been set up. Otherwise it releases the spawned object and
	/// drops the reference, so Update goes idle.
	/// </summary>
	public void clearRoom()
	{
		if (playerAvatarCopy == null)
		{
			return;
		}
		
		
		playerAvatarCopy.releaseGameObject();
		playerAvatarCopy = null;
		
	}
	
	/// <summary>
	/// Reads the colour and palette for lastKeyChanged and sets the icon material: 0 for
	/// hairColour, 1 for topColour, 2 for any other key. It then points the right wheel at the
	/// first palette entry equal to that colour. When there is no match, it uses entry 0 and writes
	/// that colour into the property, so the wheel and the avatar agree. For example, a top colour
	/// equal to tShirtsAndHoodies[4] gives targetColourIndex 4, and reset then makes 4 the current
	/// colour index.
	/// </summary>
	public void snapRightWheelToColourIndex()
	{
		
		Color targetColour = playerAvatarCopy.getColourProperty(lastKeyChanged);
		Color[] targetColourArray = playerAvatarCopy.getColourArrayByItemSlot(lastKeyChanged);
		
		setRightQuadIndex(lastKeyChanged == "hairColour"? 0 :
							lastKeyChanged == "topColour"? 1 : 2);
		
		
		if (lastSnapKey == lastKeyChanged)
		{
			// This compares array references, not contents. The early return only happens when the
			// wheel already shows the very same palette object for the same key.
			if (rightWheel.colourArray == targetColourArray)
			{
				
				return;
			}
		}
		
		bool foundMatch = false;
		
		for (int i = 0; i < targetColourArray.Length; i++)
		{
			if (targetColourArray[i] == targetColour)
			{
				foundMatch = true;
				
				rightWheel.targetColourIndex = i;
				break;
			}
		}
		
		if (!foundMatch)
		{
			rightWheel.targetColourIndex = 0;
			
			AvatarProperty srcProp = playerAvatarCopy.getProperty(lastKeyChanged);
			
			srcProp.colour = targetColourArray[0];
			
			playerAvatarCopy.setProperty(srcProp);
		}
		
		// The palette goes in before reset, because reset repaints from colourArray and copies
		// targetColourIndex into the current colour index.
		rightWheel.setColourArray(targetColourArray);
		rightWheel.reset();
		
		// Recording the key lets the next call with the same key and palette skip the reset.
		lastSnapKey = lastKeyChanged;
	}
	
	/// <summary>
	/// Moves the left wheel to the SkinTones entry equal to the avatar's skin colour. When nothing
	/// matches, the wheel is neither moved nor reset.
	/// </summary>
	public void snapLeftWheelToColourIndex()
	{
		
		Color targetColour = playerAvatarCopy.getColourProperty("skinColour");
		
		for (int i = 0; i < SkinTones.colours.Length; i++)
		{
			if (SkinTones.colours[i] == targetColour)
			{
				leftWheel.targetColourIndex = i;
				leftWheel.reset();
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Idle while no avatar is set. The refresh runs at most once for each time doRefresh is set.
	/// </summary>
	private void Update()
	{
		if (playerAvatarCopy == null)
		{
			return;
		}
		
		if (doRefresh)
		{
			playerAvatarCopy.refreshAvatar();
			doRefresh = false;
		}
	}
	
	/// <summary>
	/// WheelManager calls this after each segment change, once it has updated currentColourIndex.
	/// The selected skin tone is written into the "skinColour" property.
	/// </summary>
	private void OnLeftWheelColourChange()
	{
		AvatarProperty propToChange = playerAvatarCopy.getProperty("skinColour");
		propToChange.colour = leftWheel.colourArray[leftWheel.currentColourIndex];
		playerAvatarCopy.setProperty(propToChange);
		
	}
	
	/// <summary>
	/// Same as the left handler, but it writes into whichever property lastKeyChanged names at the
	/// moment of the change.
	/// </summary>
	private void OnRightWheelColourChange()
	{
		AvatarProperty propToChange = playerAvatarCopy.getProperty(lastKeyChanged);
		propToChange.colour = rightWheel.colourArray[rightWheel.currentColourIndex];
		playerAvatarCopy.setProperty(propToChange);
	}
	

}

/// <summary>
/// Static palettes for clothing items, with entry counts of 12 (hair), 8 (jeans), 4 (camo), 12
/// (tops) and 10 (jumpers). The wheel always has 12 blocks and wraps palette indices on its own, so
/// palettes may be shorter. Colours built with three arguments get alpha 1.
/// </summary>
public class ClothingColours
{
	public static Color[] hair = new Color[]
	{
		new Color(246f/255f,    230f/255f,    144f/255f,1f),
		new Color(148f/255f,    137f/255f,    74f/255f,1f),
		new Color(167f/255f,    105f/255f,    27f/255f,1f),
		new Color(30f/255f,     30f/255f,     30f/255f,1f),
		new Color(202f/255f, 	100f/255f,    7f/255f,1f),
		new Color(118f/255f, 	80f/255f,     45f/255f,1f),
		new Color(0.294118f,	0.196078f,	0.109804f,1f),
		new Color(0.384314f,	0.0784314f,	0.0784314f,1f),
		new Color(0.0862745f,	0.290196f,	0.494118f,1f),
		new Color(0.396079f,	0.094117f,	0.376471f,1f),
		new Color(0.854902f,	0.117647f,	0.117647f,1f),
		new Color(0.192157f,	0.690196f,	0.239216f,1f),


	};
	public static Color[] jeans = new Color[]
	{
		new Color(128f/255f,	138f/255f,	182f/255f,1f),
		new Color(0.243137f,	0.266667f,	0.376471f,1f),
		new Color(0.176471f,	0.180392f,	0.2f,1f),
		new Color(129f/255f,	129f/255f,	128f/255f,1f),
		Color.white,
		new Color(30f/255f,	79f/255f,	34f/255f,1f),
		new Color(204f/255f,	105f/255f,	51f/255f,1f),
		new Color(204f/255f,	44f/255f,	54f/255f,1f)

	};

	public static Color[] camoTrousers = new Color[]
	{

		new Color(0.3372549f,0.5137255f,0.3803922f),
		new Color(0.7137255f,0.682353f,0.5137255f),
		new Color(0.5450981f,0.5294118f,0.5686275f),
		new Color(0.7294118f,0.3372549f,0.3372549f)
		
		

	};

	public static Color[] tShirtsAndHoodies = new Color[]
	{
		new Color(0.1529412f,0.1607843f,0.2f),
		new Color(0.2078431f,0.3882353f,0.2980392f),
		new Color(0.772549f,0.08627451f,0.08627451f),
		new Color(0.08235294f,0.07450981f,0.07450981f),
		new Color(38f/255f, 77f/255f, 169f/255f,1f),
		new Color(144f/255f, 109f/255f, 47f/255f,1f),
		new Color(240f/255f, 102f/255f, 213f/255f,1f),
		new Color(232f/255f, 199f/255f, 62f/255f,1f),
		new Color(73f/255f, 50f/255f, 24f/255f,1f),
		new Color(112f/255f, 44f/255f, 99f/255f,1f),
		new Color(232f/255f, 94f/255f, 19f/255f,1f),
		new Color(160f/255f, 160f/255f, 160f/255f,1f)
		
	};

	public static Color[] jumpers = new Color[]
	{
		new Color(126f/255f, 124f/255f, 74f/255f,1),
		new Color(79f/255f, 46f/255f, 11f/255f,1),
		new Color(11f/255f, 48f/255f, 79f/255f,1),
		new Color(0,0,0),
		new Color(169f/255f, 0f, 0f,1),
		new Color(248f/255f, 78f/255f, 201f/255f,1),
		new Color(210f/255f, 200f/255f, 63f/255f,1),
		new Color(39f/255f, 100f/255f, 105f/255f,1),
		new Color(62f/255f, 7f/255f, 66f/255f,1),
		new Color(206f/255f, 73f/255f, 0f, 1),


	};

}

/// <summary>
/// Seven skin tones used as the left wheel's palette. snapLeftWheelToColourIndex matches the
/// avatar's skinColour against them.
/// </summary>
public class SkinTones
{
	
	public static Color[] colours = new Color[]
	{

		new Color(0.9764706f,0.8901961f,0.8901961f),
		new Color(0.3686275f,0.2039216f,0.3333333f),
		new Color(0.6235294f,0.3490196f,0.3764706f),
		new Color(0.5450981f,0.5254902f,0.4470588f),
		new Color(1,1,1),
		new Color(0.7137255f,0.6352941f,0.4627451f),
		new Color(0.9764706f,0.9450981f,0.7568628f)

	};
}
