/*
 * Holds the sticker book's environments, loads their libraries in sequence and keeps only the
 * selected one visible through currEnvironmentIndex. LoadStickers steps each environment's
 * coroutine by hand and forwards its yields, so the caller waits the same frames. It also converts
 * the mouse position into coordinates relative to its own screen bounds, which Init reads from the
 * same GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StickerScene : MonoBehaviour {
	
	public StickerEnvironment[] environments;
	private int _currEnvironmentIndex = 0;
    public GUIEd_Object titleText;

    public GUIEd_Object guiObject;
	
	public void Init(){
        guiObject = gameObject.GetComponent<GUIEd_Object>();

		foreach (StickerEnvironment environemnt in environments) {
			environemnt.Init();
		}
	}
	
	public IEnumerator LoadStickers(){
    	foreach( StickerEnvironment environment in environments )
		{
			IEnumerator stickerloadingprogress = environment.LoadStickerLibrary();
			// Forwarding Current keeps each per-button frame wait, so environments load one after
			// another, never interleaved.
			while (stickerloadingprogress.MoveNext()){	
				yield return stickerloadingprogress.Current;
			}
		}
	}
	
    public void SetSceneTitle()
	{
		// Uses the environment GameObject's name as the text id; unlike setTitleText, it does not
		// call PollTextProperties.
		titleText.textid = environments[currEnvironmentIndex].name;
		
	}
	
    public void setTitleText(string text)
	{
		titleText.textid = text;
		titleText.PollTextProperties();
		
	}
	
	private void onEnvironmentScrollPressed( int direction )
	{
		// Adding Length keeps the sum non-negative for direction -1: from index 0 with 6
		// environments, (0 - 1 + 6) % 6 = 5.
		currEnvironmentIndex = (currEnvironmentIndex + direction + environments.Length) % environments.Length;
		SetSceneTitle();
	}

    public void refreshStickerButtons()
    {
        foreach (StickerEnvironment environment in environments) {
        environment.refreshStickers();
    }
    }
	
	public bool isMouseOver
	{
		get
		{
			Rect bounds = guiObject.screenBounds;
			// Flips the mouse y so it matches bounds measured from the top of the screen.
			return bounds.Contains(Vector2.up * (Screen.height - Input.mousePosition.y) + Vector2.right * Input.mousePosition.x);
		}
	}
	
	
	public int currEnvironmentIndex
	{
		get
		{
			return this._currEnvironmentIndex;
		}
		set
		{
			this._currEnvironmentIndex = value;
			for( int i = 0; i < environments.Length; i++ )
			{
				// Every other environment is disabled, which hides its buttons and placed
				// stickers.
				environments[i].enabled = i == value;
			}
			
		}
	}
	
	public StickerEnvironment currEnvironment
	{
		get
		{
			return environments[ currEnvironmentIndex ];
		}
	}
	
	public Vector3 mousePos
	{
		get
		{			
			// Subtracts xMin from x and adds yMin minus the screen height to y; z passes through.
			return Input.mousePosition + Vector3.left * guiObject.screenBounds.xMin + Vector3.up * guiObject.screenBounds.yMin + Vector3.down * Screen.height; 
		}
	}
	
		
	public void EnvironmentTabPressed( int id )
	{
		currEnvironmentIndex = id;
	}
	
	public Vector2 normMousePos
	{
		// Example: screen height 800, bounds yMin 200 and height 400, mouse y 400 gives (800 - 400
		// - 200) / 400 = 0.5.
		get
		{
			// left (0)   ( mouse.screenX - guiX.screenX ) / ( guiX.width )
			// bottom (0) ((height - mouse.screenY) - guiY.screenY) / ( guiY.height )
			
			return new Vector2( 
				( Input.mousePosition.x - guiObject.screenBounds.xMin ) / guiObject.screenBounds.width,
				( Screen.height - Input.mousePosition.y - guiObject.screenBounds.yMin ) / guiObject.screenBounds.height
			);
		}
	}
}
