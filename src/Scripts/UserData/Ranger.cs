/*
 * Holds the ranger's profile and progress, saved as one JSON object under the "ranger" key and
 * read back through Load or LoadRanger. Progress methods update the fields, mark the object for
 * saving and, for XP, crystals, quiz answers and avatar, report the change through
 * WebServiceFacade. UpdateGameData keeps the best level per game id.
 */
using System.Collections.Generic;
using GameDefines;
using LitJson;
using UnityEngine;

/// <summary>
/// The ranger playing: account, Yowie, level, XP, crystals, quiz answers and best game levels.
/// Kept by the SaveDataFacade under "ranger" (the avatar with it); a signed-in ranger is loaded from the web
/// service, and each change of progress is sent to it.
/// </summary>
public class Ranger : PersistentBehaviour
{
	public static Ranger Instance { get; private set; }

	public string id = string.Empty;
	public string Username = string.Empty;
	public GENDER Gender;
	public YOWIE Yowie;
	public string avatar = string.Empty;
	public int level = 1;
	public int xp;
	public int crystals;
	public int crystalsTotal;
	public string quiz = "0";
	public int quizTotal;
	public bool hasAccount;
	public bool hasLeveledUp;
	public List<string> pastUsernames = new List<string>();
	private Dictionary<string, int> _games = new Dictionary<string, int>();

	void Awake()
	{
		Instance = this;
	}

	public override string persistenceKey
	{
		get { return "ranger"; }
	}

	public void LoadRanger(JsonData data, bool hasAccount)
	{
		// Every key is optional: a missing one keeps the field's current value, which is turned
		// into text and parsed again.
		id = Text(data, "id", id);
		Username = Text(data, "username", Username);
		Gender = (GENDER)System.Enum.Parse(typeof(GENDER), Text(data, "gender", Gender.ToString()));
		Yowie = (YOWIE)System.Enum.Parse(typeof(YOWIE), Text(data, "yowie", Yowie.ToString()));
		avatar = Text(data, "avatar", avatar);
		level = int.Parse(Text(data, "level", "" + level));
		xp = int.Parse(Text(data, "xp", "" + xp));
		crystals = int.Parse(Text(data, "crystals", "" + crystals));
		crystalsTotal = int.Parse(Text(data, "crystalsTotal", "" + crystalsTotal));
		quiz = Text(data, "quiz", quiz);
		quizTotal = int.Parse(Text(data, "quizTotal", "" + quizTotal));
		JsonData games = data.TryGet("games");
		if (games != null)
		{
			foreach (string gameId in games.Keys)
			{
				// Loaded game levels are merged into those already held, replacing only the ids
				// present in the data.
				_games[gameId] = (int)games[gameId];
			}
		}
		JsonData names = data.TryGet("pastUsernames");
		for (int i = 0; names != null && i < names.Count; i++)
		{
			// Each past username goes through SetPastUsername, so duplicates collapse while the
			// loaded order is kept.
			SetPastUsername((string)names[i]);
		}
		this.hasAccount = hasAccount;
		markedForSave = true;
		if (avatar != string.Empty)
		{
			YOWAPP_AvatarFacade.Instance.FromString(avatar);
		}
		if (hasAccount && WebServiceFacade.Instance != null && WebServiceFacade.Instance.IsSignedIn && StickerFacade.Instance != null)
		{
			StickerFacade.Instance.loadPlayersStickers();
		}
	}

	private static string Text(JsonData data, string key, string value)
	{
		JsonData item = data.TryGet(key);
		// Any JSON value comes back as its ToString text, so callers can parse numbers and enum
		// names from it.
		return item == null ? value : item.ToString();
	}

	public override void Load(JsonData data)
	{
		if (data != null)
		{
			LoadRanger(data, (bool)data["hasAccount"]);
		}
	}

	protected override string GetSaveData()
	{
		if (AvatarFacade.Instance != null)
		{
			avatar = ((IPersistent)AvatarFacade.Instance).saveData;
		}
		// BeginJson and EndJson share one static writer, so no other JSON may be built between
		// them.
		JsonWriter writer = Extensions.BeginJson();
		writer.WriteValue("id", id);
		writer.WriteValue("username", Username);
		writer.WriteValue("gender", Gender.ToString());
		writer.WriteValue("yowie", Yowie.ToString());
		writer.WriteValue("avatar", avatar);
		writer.WriteValue("level", level);
		writer.WriteValue("xp", xp);
		writer.WriteValue("crystals", crystals);
		writer.WriteValue("crystalsTotal", crystalsTotal);
		writer.WriteValue("quiz", quiz);
		writer.WriteValue("quizTotal", quizTotal);
		writer.WriteValue("hasAccount", hasAccount);
		writer.WritePropertyName("games");
		writer.WriteObjectStart();
		foreach (KeyValuePair<string, int> game in _games)
		{
			writer.WriteValue(game.Key, game.Value);
		}
		writer.WriteObjectEnd();
		writer.WritePropertyName("pastUsernames");
		writer.WriteArrayStart();
		foreach (string pastUsername in pastUsernames)
		{
			writer.Write(pastUsername);
		}
		writer.WriteArrayEnd();
		return Extensions.EndJson();
	}

	public void SignOut()
	{
		// Past usernames, gender and Yowie survive signing out; everything else returns to a new
		// ranger's values and is marked for saving.
		id = Username = avatar = string.Empty;
		level = 1;
		xp = crystals = crystalsTotal = quizTotal = 0;
		quiz = "0";
		hasAccount = hasLeveledUp = false;
		_games.Clear();
		markedForSave = true;
		YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo().setPropertiesToDefaults();
		HubCrystalManager.Load("S" + System.DateTime.Now.AddDays(-1).Ticks);
		if (WebServiceFacade.Instance != null)
		{
			WebServiceFacade.Instance.signout();
		}
	}

	public void SetAccount()
	{
		hasAccount = true;
		markedForSave = true;
	}

	public void SetPastUsername(string pastUsername)
	{
		// Removing first, then adding, moves a name already present to the end, so each name is
		// held once, newest last.
		pastUsernames.Remove(pastUsername);
		pastUsernames.Add(pastUsername);
		markedForSave = true;
	}

	public void UpdateAvatar()
	{
		avatar = ((IPersistent)YOWAPP_AvatarFacade.Instance).saveData;
		markedForSave = true;
		WebServiceFacade.Instance.updateRanger(null, null, this, "avatar");
	}

	public void UpdateXP(int amount, string notes)
	{
		xp += amount;
		int before = level;
		// One award can cross several levels: the loop keeps climbing while xp reaches the current
		// level's threshold, stopping at MAX_LEVEL. hasLeveledUp stays set until SignOut clears
		// it.
		while (level < GlobalDefines.MAX_LEVEL && xp >= GlobalDefines.getLevelXP(level))
		{
			level++;
			hasLeveledUp = true;
		}
		markedForSave = true;
		WebServiceFacade.Instance.saveXP(null, null, this, amount, notes);
		// The level is reported only when it moved, after the XP itself has been sent.
		if (level != before)
		{
			WebServiceFacade.Instance.updateRanger(null, null, this, "level");
		}
	}

	public void UpdateCrystalsEarned(int amount, string notes)
	{
		crystals += amount;
		crystalsTotal += amount;
		markedForSave = true;
		WebServiceFacade.Instance.saveCrystals(null, null, this, amount, notes);
		if (notes == "Hub")
		{
			// Crystals from the hub also push the avatar, deferred through Invoke instead of
			// called now.
			Invoke("UpdateAvatar", 0f);
		}
	}

	public void SpendCrystals(int amount, string notes)
	{
		crystals -= amount;
		markedForSave = true;
		// Spending is reported as a negative amount; crystalsTotal, the total earned, is left
		// unchanged.
		WebServiceFacade.Instance.saveCrystals(null, null, this, -amount, notes);
	}

	public void UpdateQuestionsAnswered(int total)
	{
		// quiz holds only the latest count given, while quizTotal adds it to the running sum.
		quiz = "" + total;
		quizTotal += total;
		markedForSave = true;
		WebServiceFacade.Instance.saveAnswered(null, null, this, total);
	}

	public int GetGameData(string gameId)
	{
		int best;
		return _games.TryGetValue(gameId, out best) ? best : 0;
	}

	public void UpdateGameData(string gameId, int gameLevel)
	{
		// A lower level never replaces a better one: a best of 3 and gameLevel 2 keep 3.
		_games[gameId] = Mathf.Max(GetGameData(gameId), gameLevel);
		markedForSave = true;
	}
}
