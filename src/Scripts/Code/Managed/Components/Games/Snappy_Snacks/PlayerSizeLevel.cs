/*
 * Describes one player size step. The food ratio, camera view ratio and normScale are read from
 * JSON as text and parsed with the invariant culture. The play area is then set to fixed values.
 * Text that does not parse leaves the matching field at 0.
 */
using System.Globalization;
using LitJson;
using UnityEngine;

public class PlayerSizeLevel : PrefabHolder
{	
	private const string FOOD_RATIO_KEY = "foodRatio";
	private const string CAM_RATIO_KEY = "cameraViewRatio";
	private const string PLAY_AREA_RECT_KEY = "playAreaDecimalRect";
	
	public float decimalScoreForSizeIncrease;
	public float cameraViewRatio;
	public Rect decimalPlayArea = new Rect(0f, 0f, 1f, 1f);
	public float normScale;
		
	public PlayerSizeLevel()
	{		
	}
			
	public override void proxyConstructor (JsonData data)
	{		
		base.proxyConstructor (data);
						
		string temp = string.Empty;		

		//foodRatio
		Utils.tryParseJson<string>(FOOD_RATIO_KEY, ref temp, data);
		float.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalScoreForSizeIncrease);		
		
		//cameraViewRatio
		temp = string.Empty;
		Utils.tryParseJson<string>(CAM_RATIO_KEY, ref temp, data);
		float.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out cameraViewRatio);		

		// The parsed centre is kept only in a local variable and is not stored on the object.
		Utils.tryParseJson<string>("normCentreX", ref temp, data);
		float normCentreX;
		float.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out normCentreX);

		temp = string.Empty;
		Utils.tryParseJson<string>("normScale", ref temp, data);
		float.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out normScale);

		// The play area is set to fixed values rather than read from JSON. Width and height are
		// set before the centre because the Rect.center setter keeps the size and moves the
		// position. The result is x 0.05 to 0.95 and y 0.1 to 0.9.
		decimalPlayArea.width = 0.9f;
		decimalPlayArea.height = 0.8f;
		decimalPlayArea.center = Vector2.one * 0.5f;
	}	
}
