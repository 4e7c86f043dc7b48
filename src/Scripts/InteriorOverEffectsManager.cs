/*
 * Shows or hides a highlight object for each InteriorAreas value by toggling its renderer. It goes
 * through a singleton set in Awake, so other scripts can call overArea and outArea.
 */
using UnityEngine;

public class InteriorOverEffectsManager : MonoBehaviour 
{
	public static InteriorOverEffectsManager Instance;

	public GameObject gamesOverObject;
	public GameObject stickersOverObject;
	public GameObject exitOverObject;
	public GameObject quizOverObject;
	public GameObject avatarOverObject;

	void Awake()
	{
		// A later instance's Awake replaces this reference.
		Instance = this;
	}

	public void overArea(InteriorAreas areaOver)
	{
		// InteriorAreas values that have no case here are ignored.
		switch(areaOver)
		{
			case InteriorAreas.AVATAR:
			{
				changeEnableOnObject(avatarOverObject, true);
				break;
			}
			case InteriorAreas.EXIT:
			{
				changeEnableOnObject(exitOverObject, true);

				break;
			}
			case InteriorAreas.GAMES:
			{
				changeEnableOnObject(gamesOverObject, true);
				
				break;
			}
			case InteriorAreas.QUIZ:
			{
				changeEnableOnObject(quizOverObject, true);
				
				break;
			}
			case InteriorAreas.STICKERS:
			{
				changeEnableOnObject(stickersOverObject, true);

				break;
			}
		}			
	}
	
	public void outArea(InteriorAreas areaOver)
	{
		switch(areaOver)
		{
			case InteriorAreas.AVATAR:
			{
				changeEnableOnObject(avatarOverObject, false);
				break;
			}
			case InteriorAreas.EXIT:
			{
				changeEnableOnObject(exitOverObject, false);
				
				break;
			}
			case InteriorAreas.GAMES:
			{
				changeEnableOnObject(gamesOverObject, false);
				
				break;
			}
			case InteriorAreas.QUIZ:
			{
				changeEnableOnObject(quizOverObject, false);
				
				break;
			}
			case InteriorAreas.STICKERS:
			{
				changeEnableOnObject(stickersOverObject, false);
				
				break;
			}
		}			
	}
	
	private void changeEnableOnObject(GameObject objectToChange, bool isEnabled)
	{
		// Missing objects and objects without a renderer are skipped. Only this renderer is
		// toggled, so the GameObject, its children and its scripts stay active.
		if(objectToChange == null || objectToChange.renderer == null)
		{
			return;
		}
		
		objectToChange.renderer.enabled = isEnabled;
	}
}
