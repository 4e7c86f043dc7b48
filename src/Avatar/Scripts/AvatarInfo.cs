using UnityEngine;
using System;
using LitJson;
using System.Globalization;

/// <summary>
/// AvatarInfo includes all data for building an avatar, and methods to manipulate it.  
/// 
/// Write Avatar Properties in subclasses, then build the avatar when it is spawned. 
/// Add properties to a list, so they can be saved to a JSON string and loaded back again.
/// </summary>
public class AvatarInfo  
{
	public static bool DO_DEBUG = true;
	
	public GameObject basePrefab; // this is the base prefab, but will always be available from AvatarFacade

	public GameObject activeInstance; // this is the last instance of this avatar, as it may be part of a UI component
	
	// properties, and save/load
	public BetterList<AvatarProperty>	properties = new BetterList<AvatarProperty>();
	/// <summary>
	/// Base version makes an empty GameObject and ignores position and rotation. It keeps the
	/// result in activeInstance so releaseGameObject can destroy it.
	/// </summary>
	virtual public GameObject spawnGameObject(Vector3 position, Quaternion rotation)
					
	{
		activeInstance = new GameObject();
		return activeInstance;
	}
	
	virtual public void releaseGameObject()
	{
		// Unity's Destroy takes effect at the end of the frame, not at once.
		if(activeInstance != null) UnityEngine.Object.Destroy(activeInstance);
	}




	#region Property getters and setters

	// Sets the avatar properties to default
	virtual public void setPropertiesToDefaults() 
	{
	}


	/// <summary>
	/// Replaces the first entry with the same key in place, so list order (and save order) stays
	/// stable. New keys are appended.
	/// </summary>
	virtual public void setProperty(AvatarProperty property)
	{
		for(int i=0;i<properties.Count;i++)
		{
			if(properties[i].key == property.key)
			{
				properties[i] = property;
				return;
			}
		}
		properties.Add(property);
	}
	
	
	/// <summary>
	/// Returns null when no entry matches. The typed getters below turn that into 0, 0f, false,
	/// white or an empty string.
	/// </summary>
	public AvatarProperty getProperty(string propertName)
	{
		for (int i = 0; i < this.properties.Count; i++)
		{
			if (this.properties[i].key == propertName)
			{
				return this.properties[i];
			}
		}
		if (AvatarInfo.DO_DEBUG)
		{
			Debug.LogWarning("AvatarInfo: Avatar does not have a property named [" + propertName + "]");
		}
		return null;
	}

	public int getIntProperty(string propertyName)
	{
		AvatarProperty property = this.getProperty(propertyName);
		if (property != null)
		{
			return property.integer;
		}
		return 0;
	}

	public float getFloatProperty(string propertyName)
	{
		AvatarProperty property = this.getProperty(propertyName);
		if (property != null)
		{
			return property.floatingPoint;
		}
		return 0f;
	}

	public bool getBoolProperty(string propertyName)
	{
		AvatarProperty property = this.getProperty(propertyName);
		if (property != null)
		{
			return property.boolean;
		}
		return false;
	}

	public Color getColourProperty(string propertyName)
	{
		AvatarProperty property = this.getProperty(propertyName);
		if (property != null)
		{
			return property.colour;
		}
		return Color.white;
	}

	public string getStringProperty(string propertyName)
	{
		AvatarProperty property = this.getProperty(propertyName);
		if (property != null)
		{
			return property.stringValue;
		}
		return string.Empty;
	}
	
	#endregion




	// Use this method to copy an instance, or you can replace it with an extension method.
	public void clone(AvatarInfo avatarToClone)
	{
		
		// Each copy is a new AvatarProperty, so editing the clone never changes the source. Only
		// the value matching the source's type is copied, and its setter gives the copy the same
		// type. basePrefab is shared, not copied.
		properties.Clear();
		for(int i = 0; i < avatarToClone.properties.Count; i++)
		{
			AvatarProperty newProperty = new AvatarProperty();
			newProperty.key = avatarToClone.properties[i].key;
			
			switch(avatarToClone.properties[i].type)
			{
				case AvatarPropertyType.STRING	: newProperty.stringValue = avatarToClone.properties[i].stringValue; break;
				case AvatarPropertyType.COLOUR	: newProperty.colour = avatarToClone.properties[i].colour; break;
				case AvatarPropertyType.INT		: newProperty.integer = avatarToClone.properties[i].integer; break;
				case AvatarPropertyType.FLOAT	: newProperty.floatingPoint = avatarToClone.properties[i].floatingPoint; break;
				case AvatarPropertyType.BOOL	: newProperty.boolean = avatarToClone.properties[i].boolean; break;
			}
			properties.Add(newProperty);
		}
		basePrefab = avatarToClone.basePrefab;
	}


	#region Save and Load
	/// <summary>
	/// Each property becomes its own one-key object in the array, e.g.
	/// [{"skin":"1,0.5,0,1"},{"age":7}]. Colours are written through AvatarProperty.property.
	/// </summary>
	virtual public string save()
	{
		// begin new Json string
		JsonWriter writer = Extensions.BeginJson();
		// output properties
		writer.WritePropertyName(AvatarFacade.Instance.persistenceKey); // "avatar"
		writer.WriteArrayStart();

		// properties array
		for(int i=0;i<properties.Count;i++)
		{
			writer.WriteObjectStart();
			Extensions.WriteValue(writer, properties[i].key, properties[i].property );
			writer.WriteObjectEnd();
		}
		writer.WriteArrayEnd();
        
		return Extensions.EndJson();
	}

	virtual public void loadFromJSONData(JsonData data)
	{
		if(DO_DEBUG) Debug.Log("AvatarInfo: Loading AvatarData ["+data.ToJson()+"]");
		
		// we need to set avatar to default, as we may not load all properties
		setPropertiesToDefaults();
		
		// If necessary, convert from the (react-native stored) object {"avatar" : [avatar data]} to the raw array avatar data
		// Added this as a guard, as the react-native data appears to be out of date
		if( data.GetJsonType() != JsonType.Array && data.Contains("avatar") ) {
			data = data["avatar"];
		}
		// An empty or single-entry array is rejected below, and the properties keep the defaults
		// just set.
		data.SetJsonType(JsonType.Array);
		int propertyCount = data.Count;
		if(propertyCount <= 1)
		{
			Debug.LogError("AvatarInfo: Unable to load AvatarData ["+data.ToJson()+"]");
			return;
		}

		// iterate avatar data
		for(int i = 0; i < propertyCount; i++)
		{
			JsonData nextPropertyData = data[i];
			AvatarProperty correctProperty = null;
			// find related property
			for(int j = 0; j < properties.Count; j++)
			{
				// An entry matches the first property whose key it contains. Any other keys in
				// that entry are ignored.
				if(!nextPropertyData.Contains(properties[j].key)) continue;
					
				correctProperty = properties[j];
				break;
			}
			
			// check data is related to a current property
			if(correctProperty == null)
			{
				if(DO_DEBUG) Debug.LogWarning("AvatarInfo: Saved data ["+nextPropertyData.ToJson()+"] was found, but there is no related property!");
				continue;
			}
			
			// if property is identified, decode value based on type
			switch(correctProperty.type)
			{
				// The value is decoded by the existing property's type, not by the JSON type.
				case AvatarPropertyType.STRING:		correctProperty.stringValue = nextPropertyData[correctProperty.key].ToString(); break;
				case AvatarPropertyType.COLOUR:
					// Expects "r,g,b" or "r,g,b,a" with '.' decimals, e.g. "1,0.5,0,1". With three
					// parts, alpha stays 0 from new Color().
					string[] rgb = nextPropertyData[correctProperty.key].ToString().Split(',');
					if(rgb.Length == 4	||	rgb.Length == 3)
					{
						float component = 0;
						Color nextColour = new Color();
						// A component that fails to parse becomes 0, because TryParse outputs 0 on
						// failure.
						float.TryParse(rgb[0], NumberStyles.Float, CultureInfo.InvariantCulture, out component);
						nextColour.r = component;
						float.TryParse(rgb[1], NumberStyles.Float, CultureInfo.InvariantCulture, out component);
						nextColour.g = component;
						float.TryParse(rgb[2], NumberStyles.Float, CultureInfo.InvariantCulture, out component);
						nextColour.b = component;
						if(rgb.Length == 4){
							float.TryParse(rgb[3], NumberStyles.Float, CultureInfo.InvariantCulture, out component);
							nextColour.a = component;
						}
						correctProperty.colour = nextColour;
						
					} else {
						if(DO_DEBUG) Debug.LogWarning("AvatarInfo: Colour property ["+nextPropertyData.ToString()+"], but format was wrong!");
					}
					break;
				case AvatarPropertyType.INT:		
					int number = 0;
					// Unparseable text gives 0. The same holds for float below, and for bool,
					// which gives false.
					int.TryParse(nextPropertyData[correctProperty.key].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
					correctProperty.integer = number; 
					break;
				case AvatarPropertyType.FLOAT:		
					float floatNumber = 0.0f;
					float.TryParse(nextPropertyData[correctProperty.key].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatNumber); 
					correctProperty.floatingPoint = floatNumber; 
					break;
				case AvatarPropertyType.BOOL:		
					bool boolValue = false;
					bool.TryParse(nextPropertyData[correctProperty.key].ToString(), out boolValue); 
					correctProperty.boolean = boolValue; 
					break;
			}
			// found data
			if(DO_DEBUG) Debug.Log("AvatarInfo: Property ["+correctProperty.key+"] was identified with value ["+correctProperty.property.ToString()+"]");
		}
	}
	#endregion
}
