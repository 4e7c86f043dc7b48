/*
 * Adds a check interval and a decimal chance, read from JSON, to the prefab name that the base
 * class reads. checkTimer is not read from JSON and is zeroed by SnappySnacksLevel.setUpForLevel.
 */
using System.Globalization;
using LitJson;
using UnityEngine;

public class HazardDefinition : PrefabHolder
{	
	private const string CHECK_TIME_KEY = "checkEvery";
	private const string DECIMAL_CHANCE_KEY = "decimalChance";
	
	public float checkTime;
	public float decimalChance;
	public float checkTimer;
		
	public HazardDefinition()
	{		
	}
			
	public override void proxyConstructor (JsonData data)
	{		
		base.proxyConstructor (data);
						
		string temp = string.Empty;		

		//checkEvery
		Utils.tryParseJson<string>(CHECK_TIME_KEY, ref temp, data);
		// TryParse writes 0 when the text does not parse, so a bad or empty value gives a check
		// time of 0.
		float.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out checkTime);		
		
		//decimalChance
		temp = string.Empty;
		// The same rule applies here: text that does not parse leaves the chance at 0.
		Utils.tryParseJson<string>(DECIMAL_CHANCE_KEY, ref temp, data);
		float.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalChance);		
	}	
}
