/*
 * Holds a single keyed value of one of five kinds. Each typed setter stores its value and also
 * sets type, so the last setter used decides what property returns and how AvatarInfo saves,
 * clones and loads it.
 */
using System.Globalization;
using UnityEngine;

public class AvatarProperty
{
	private int _integer;
	private float _floatingPoint;
	private bool _boolean;

	public string key = string.Empty;

	/// <summary>
	/// Public, so assigning it directly changes which stored value property reports without
	/// touching the value itself.
	/// </summary>
	public AvatarPropertyType type;

	private string _stringValue = string.Empty;

	private Color _colour = Color.white;

	public string stringValue
	{
		get
		{
			return _stringValue;
		}
		set
		{
			_stringValue = value;
			this.type = AvatarPropertyType.STRING;
		}
	}

	public Color colour
	{
		get
		{
			return _colour;
		}
		set
		{
			_colour = value;
			this.type = AvatarPropertyType.COLOUR;
		}
	}

	public int integer
	{
		get
		{
			return _integer;
		}
		set
		{
			_integer = value;
			this.type = AvatarPropertyType.INT;
		}
	}

	public float floatingPoint
	{
		get
		{
			return _floatingPoint;
		}
		set
		{
			_floatingPoint = value;
			this.type = AvatarPropertyType.FLOAT;
		}
	}

	public bool boolean
	{
		get
		{
			return _boolean;
		}
		set
		{
			_boolean = value;
			this.type = AvatarPropertyType.BOOL;
		}
	}

	/// <summary>
	/// Returns the value for the current type, and falls back to the string value for an unknown
	/// type.
	/// </summary>
	public object property
	{
		get
		{
			switch (this.type)
			{
			case AvatarPropertyType.STRING:
				return _stringValue;
			case AvatarPropertyType.COLOUR:
				// Invariant culture keeps '.' as the decimal mark, so commas only split
				// components: Color(1, 0.5, 0, 1) becomes "1,0.5,0,1".
				return _colour.r.ToString(CultureInfo.InvariantCulture) + "," + _colour.g.ToString(CultureInfo.InvariantCulture) + "," + _colour.b.ToString(CultureInfo.InvariantCulture) + "," + colour.a.ToString(CultureInfo.InvariantCulture);
			case AvatarPropertyType.INT:
				return _integer;
			case AvatarPropertyType.FLOAT:
				return _floatingPoint;
			case AvatarPropertyType.BOOL:
				return _boolean;
			default:
				return _stringValue;
			}
		}
	}
}
