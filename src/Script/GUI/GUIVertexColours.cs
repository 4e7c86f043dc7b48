/*
 * Exposes the four corner colours of a GUIEd_Object through a wrapper, plus one alpha value that
 * reads the most opaque corner and writes the same alpha to every corner.
 */
using UnityEngine;

public class GUIVertexColours
{
  private GUIEd_Object _o;

  public GUIVertexColours(GUIEd_Object o)
  {
    this._o = o;
  }

  public Color topLeft
  {
    get
    {
      return this._o.topLeft;
    }
    set
    {
      this._o.topLeft = value;
    }
  }

  public Color topRight
  {
    get
    {
      return this._o.topRight;
    }
    set
    {
      this._o.topRight = value;
    }
  }

  public Color bottomLeft
  {
    get
    {
      return this._o.bottomLeft;
    }
    set
    {
      this._o.bottomLeft = value;
    }
  }

  public Color bottomRight
  {
    get
    {
      return this._o.bottomRight;
    }
    set
    {
      this._o.bottomRight = value;
    }
  }

  public float alpha
  {
    get
    {
      // Reports the highest of the four corner alphas, so a gradient running from 0 to 1 reads as
      // 1.
      return Mathf.Max(new float[] { 
        topLeft.a, 
        topRight.a, 
        bottomLeft.a, 
        bottomRight.a 
       });
    }
    set
    {
      // Color is a struct, so each corner is copied, its alpha changed and the copy assigned back;
      // changing the local alone would not reach the object. Only alpha changes, and each corner
      // keeps its own RGB.
      Color colour = this._o.topLeft;
      colour.a = value;
      this._o.topLeft = colour;
      colour = this._o.topRight;
      colour.a = value;
      this._o.topRight = colour;
      colour = this._o.bottomLeft;
      colour.a = value;
      this._o.bottomLeft = colour;
      colour = this._o.bottomRight;
      colour.a = value;
      this._o.bottomRight = colour;
    }
  }
}
