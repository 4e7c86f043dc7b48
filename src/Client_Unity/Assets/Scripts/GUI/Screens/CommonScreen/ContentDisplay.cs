/*
 * Holds references to a content item's title, body, link and image elements, and caches the
 * GUIEd_Object on the same GameObject in Awake.
 */
using UnityEngine;

public class ContentDisplay : MonoBehaviour
{
	public GUIEd_Object titleText;
	public GUIEd_Object bodyText;
	public GUIEd_Object urlText;
	public GUIEd_Object imageURL;
	
	private GUIEd_Object _guiObject;
	private float _baseHeight;
	
	public GUIEd_Object guiObject
	{
		get { return _guiObject; }
	}
	
	public float _pBaseHeight
	{
		get { return _baseHeight; }
		set { _baseHeight = value; }
	}
	
	public void Awake()
	{
		_guiObject = this.GetComponent<GUIEd_Object>();
	}
	
	public void Refresh()
	{
		
	}
}
