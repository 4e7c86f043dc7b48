/*
 * Wraps a GUIEd_Object so its offset and size read and write through as properties, and keeps a
 * Rect snapshot built from xoffset, yoffset, width and height.
 */
using UnityEngine;

public class GUIRect
{
    private GUIEd_Object _o;
    private Rect _rect;

    public GUIRect(GUIEd_Object o)
    {
        _o = o;
        UpdateRect();
    }

    public Rect rect
    {
        get
        {
            return _rect;
        }
    }

    /// <summary>
    /// The cached rect is rebuilt only here and in the constructor, so setting xoffset, yoffset,
    /// width or height through this wrapper leaves rect stale until this is called again.
    /// </summary>
    public void UpdateRect()
    {
        _rect = new Rect(_o.xoffset, _o.yoffset, _o.width, _o.height);
    }

  public float xoffset
  {
    get
    {
      return this._o.xoffset;
    }
    set
    {
      this._o.xoffset = value;
    }
  }

  public float yoffset
  {
    get
    {
      return this._o.yoffset;
    }
    set
    {
      this._o.yoffset = value;
    }
  }

  public float width
  {
    get
    {
      return this._o.width;
    }
    set
    {
      this._o.width = value;
    }
  }

  public float height
  {
    get
    {
      return this._o.height;
    }
    set
    {
      this._o.height = value;
    }
  }



  public static Rect FullScreenBounds()
	{
        // Starts at the origin and takes its size from the layout facade's screen width and
        // height.
        return new Rect(0.0f, 0.0f, Facades<GUILayoutFacade>.Instance.ScreenWidth, Facades<GUILayoutFacade>.Instance.ScreenHeight);
	}
}
