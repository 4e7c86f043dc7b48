/*
 * Turns one sticker entry from JSON into fields and works out its starting state. The raw JSON is
 * kept so that reset can run the same parse again. That puts the fields and the environment list
 * back to their first values. Whole numbers are read through ToString, so they may be JSON numbers
 * or strings. Inclusion stickers start as CODE. Stickers whose live date is still in the future
 * start as TIMED. All others start as LOCKED.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class StickerData
{
	public enum State { CODE, TIMED, LOCKED, UNLOCKED };
	public enum Environment { DESERT, WATERWAY, TREETOPS, RAINFOREST, SWAMP, WOODS };
	public enum Inclusion { VIRTUAL, INCLUSION };
	
	public OnImageLoaded _onImageLoaded;
	public delegate void OnImageLoaded ();

	public string id = null;

	public string name = null;
	
	public string latinName = null;
	
	public string threat = null;
	
	public string location = null;

	public string food = null;

	public Inclusion inclusion = Inclusion.VIRTUAL;

	public int risk = 0;

	public int price = 0;

	public string description = null;

	public float minbuild = 0f;
	
	public int priority = 0;
	
	public int level = 0;

	public int reward = 0;

	public DateTime liveDate;

	public string code = null;
	
	public State state = State.LOCKED;

	public List<Environment> environments = new List<Environment> ();
	
	public string texturePackName;
	
	public string textureName;
	
	public string videoUrl;
	
	public string platform;

	/// <summary>
	/// Kept so that reset can run init again on the same data.
	/// </summary>
	private JsonData rawData = null;

	public StickerData (JsonData data)
	{
		init(data);
		rawData = data;
	}

	public void reset ()
	{
		init(rawData);
	}

	private void init (JsonData data)
	{
		id = (string)data["id"];

		name = (string)data["title"];
		
		latinName = (string)data["latinTitle"];
		
		threat = (string)data["threat"];

		// An empty code falls back to the Latin name. For example, code "" with latinTitle
		// "Panthera leo" gives code "Panthera leo".
		code = (string)data["code"] == string.Empty ? latinName : (string)data["code"];
		
		location = (string)data["location"];
		
		food = (string)data["food"];

		// Only the exact string "1" counts as an inclusion sticker; any other value means virtual.
		inclusion = ((string)data["inclusion"] == "1") ? Inclusion.INCLUSION : Inclusion.VIRTUAL;

		risk = int.Parse(data["risk"].ToString());
		
		price = int.Parse(data["price"].ToString());

		description = (string)data["description"];
		
		level = int.Parse(data["level"].ToString());
		
		reward = int.Parse(data["reward"].ToString());
		
		texturePackName = (string)data["texturePackName"];
		
		textureName = (string)data["textureName"];

		videoUrl = (string)data["video"];
		
		platform = (string)data["platform"];
		
		if (DLCFacade.DO_DEBUG) 
			Debug.Log(ToString());

		// A date that does not parse becomes DateTime's default, year 1. That is always in the
		// past, so such a sticker is never TIMED.
		if (!DateTime.TryParse( (string)data["dateLive"], out liveDate))
			liveDate = new DateTime();
		
		// The list is cleared because reset uses the same list again.
		environments.Clear();
		// The environment field is a comma-separated list of enum names. For example,
		// "DESERT,,SWAMP" gives DESERT and SWAMP, because the empty piece is skipped. A name that
		// does not match the enum makes Enum.Parse throw.
		foreach (string e in ((string)data["environment"]).Split(',')) 
		{
			if (e.Length > 0)
				environments.Add((Environment)Enum.Parse(typeof(Environment), e));
		}
	
		// Inclusion is checked first, so an inclusion sticker is CODE even when its live date is
		// in the future.
		if (inclusion == Inclusion.INCLUSION) 
		{
			state = State.CODE;
		}
		else if (DateTime.Now.CompareTo (liveDate) < 0) 
		{
			state = State.TIMED;
		}
		else
		{
			state = State.LOCKED;
		}
	}
	
	public override string ToString ()
	{
		return "id: " + id + 
			"\nname: " + name +
			"\nlatinName: " + latinName +
			"\nthreat: " + threat +
			"\ncode: " + code +
			"\nlocation: " + location +
			"\nfood: " + food +
			"\ninclusion: " + inclusion +
			"\nrisk: " + risk +
			"\nprice: " + price +
			"\ndescription: " + description +
			"\nlevel: " + level +
			"\nreward: " + reward +
			"\ntexturePackName: " + texturePackName +
			"\ntextureName: " + textureName +
			"\nvideoUrl: " + videoUrl +
			"\nplatform: " + platform;			
	}
}
