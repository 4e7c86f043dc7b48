/*
 * Shows the ranger's profile after a level-up: name, Yowie, localised level title and the badge
 * for the current level. It then looks for the first sticker whose reward equals that level. If
 * one exists, its details, risk text, risk-coloured banner and image are shown; otherwise a
 * progress panel with sticker, crystal and quiz totals takes its place. Activation clears
 * Ranger.Instance.hasLeveledUp, while refresh redraws the same content without touching the flag.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// Defines behaviours for the Level Up screen.
/// </summary>
public class LevelUpScreen : ScreenBase
{
    // constants
    public static bool WAS_FOCUSED_ON_AVATAR_PRIOR_FLAG = false;
    private const String LOCAL_KEY_LEVEL = "Level";
    private const String LOCAL_KEY_RISK = "Risk";
    private const String LOCAL_KEY_PREFIX = "LevelUpScreen/";
    private const String STICKER_KEY_PREFIX = "StickerbookScreen/";
	private const String RANGER_KEY_PREFIX = "Ranger/";
    
    // UI elements
    public GUIEd_Object[] badges;
    public GUIEd_Object rangerNameText;
    public GUIEd_Object rangerLevelText;
    public GUIEd_Object rangerYowieText;
    public GUIEd_Object progressInfo;
    public GUIEd_Object progressStickers;
    public GUIEd_Object progressCrystals;
    public GUIEd_Object progressQuestions;
    public GUIEd_Object animalInfo;
    public GUIEd_Object animalInfoImage;
    public GUIEd_Object animalInfoName;
    public GUIEd_Object animalInfoEats;
    public GUIEd_Object animalInfoConservation;
    public GUIEd_Object animalInfoFound;
    public GUIEd_Object animalInfoBannerColor;
    public GUIEd_Object animalInfoEndangered;
    
    #region --- UNITY METHODS ---
	// ===========================================================
	// UNITY METHODS
	// ===========================================================
	void Awake()
	{
		screen.onScreenActivated = OnScreenActivated;
		screen.onRefresh = OnRefresh;
		screen.onScreenDeactivated = OnScreenDeactivated;
	}

	void OnScreenDeactivated()
	{

	}


	#endregion

	#region --- CALLBACKS ---
	// ===========================================================
	// CALLBACKS
	// ===========================================================

	void OnScreenActivated(JsonData locationData, String link, JsonData linkData)
    {
		// Only activation clears the level-up flag; OnRefresh redraws without it.
		Ranger.Instance.hasLeveledUp = false;
        DisplayRangerDetails();
        DisplayStickerDetails();
    }

    void OnRefresh()
    {
        DisplayRangerDetails();
        DisplayStickerDetails();
    }

    void DisplayRangerDetails()
    {
		if ( Ranger.Instance != null )
		{
			setTextOnObject( rangerNameText, Ranger.Instance.Username);
			setTextOnObject( rangerYowieText, Ranger.Instance.Yowie.ToString() );
			// The key is "Ranger/Level" followed by the number, so level 3 reads "Ranger/Level3".
			string levelDisplay = Facades<LocalisationFacade>.Instance.GetString( RANGER_KEY_PREFIX + "Level" + Ranger.Instance.level );
			setTextOnObject( rangerLevelText, levelDisplay );

            DisplayRangerBadge(Ranger.Instance.level);
		}
    }

    /// <summary>
    /// Exactly the badge whose index equals level is shown. badges needs MAX_LEVEL + 1 entries, and
    /// a level outside 0..MAX_LEVEL leaves every badge hidden.
    /// </summary>
    void DisplayRangerBadge(int level)
    {
        for (int i = 0; i <= GameDefines.GlobalDefines.MAX_LEVEL; i++)
        {
            badges[i].visible = (level == i);
        }
    }

    void DisplayStickerDetails()
    {
        bool stickerUnlocked = false;

		// Only the first matching sticker is used; the loop breaks after it. The risk key is
		// "StickerbookScreen/Risk" plus the number, such as "StickerbookScreen/Risk2".
		foreach ( StickerData stickerData in StickerFacade.Instance.allStickers )
        {
            if (stickerData.reward == Ranger.Instance.level)
            {
                string riskLevelText = Facades<LocalisationFacade>.Instance.GetString(STICKER_KEY_PREFIX + "Risk" + stickerData.risk);

				setTextOnObject( animalInfoName, stickerData.name );
				setTextOnObject( animalInfoFound, stickerData.location );
				setTextOnObject( animalInfoEats, stickerData.food );
				setTextOnObject( animalInfoConservation, stickerData.threat );
				setTextOnObject( animalInfoEndangered, riskLevelText );
                ChangeBannerColor(stickerData.risk);

				// show sticker picture
				TexturePack pack = TexturePackManager.GetPack( stickerData.texturePackName );
				// A missing pack or texture only logs a warning; the text fields stay filled and
				// the sticker still counts as unlocked.
				if ( pack == null )
				{
					Debug.LogWarning( "Could not find pack " + stickerData.texturePackName );
				}
				else if( !TexturePackManager.SetTexturePackOnObject( animalInfoImage, pack, stickerData.textureName ) )
                {
					Debug.LogWarning( "STICKER NOT SET! " + stickerData.name + " = " + stickerData.texturePackName + " : " + stickerData.textureName );
                }

				stickerUnlocked = true;
				break;
            }
        }
		
        // Exactly one of the two panels is visible.
        animalInfo.visible = stickerUnlocked;
        progressInfo.visible = !stickerUnlocked;

		if ( ! stickerUnlocked )
        {
			DisplayProgressDetails();
        }
    }

    void DisplayProgressDetails()
    {
		setTextOnObject( progressStickers, "" + StickerFacade.Instance.stickersOwned.Count);
		setTextOnObject( progressCrystals, "" + Ranger.Instance.crystalsTotal);
		setTextOnObject( progressQuestions, "" + Ranger.Instance.quizTotal);

        progressInfo.visible = true;
    }

    /// <summary>
    /// Returns early when the banner has no image data. Risks 1 to 5 each select their own colour,
    /// and any other value falls back to the risk-5 colour. Setting all four corners gives a flat
    /// tint.
    /// </summary>
    void ChangeBannerColor( int risk )
    {

		if ( ! animalInfoBannerColor.HasImageData() )
		{
			// no image - so skip
			return;
		}

        Color color;

		switch ( risk )
        {
			case 1 :
				color = new Color32( 9, 174, 237, 255 );
				break;
			case 2:
				color = new Color32( 118, 193, 26, 255 );
				break;
			case 3:
				color = new Color32( 255, 186, 1, 255 );
				break;
			case 4:
				color = new Color32( 251, 89, 0, 255 );
				break;
			case 5:
				color = new Color32( 233, 0, 73, 255 );
				break;
			default:
				color = new Color32( 233, 0, 73, 255 );
				break;
        }
		
		animalInfoBannerColor.topLeft = 
		animalInfoBannerColor.topRight = 
		animalInfoBannerColor.bottomLeft = 
		animalInfoBannerColor.bottomRight = color;
    }

    void onPlayPressed()
    {
        // Leaves the screen through the "Back" flow link.
        Facades<FlowFacade>.Instance.FollowLink("Back");
    }
}
    #endregion
