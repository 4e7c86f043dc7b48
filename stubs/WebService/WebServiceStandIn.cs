// Stand-in for the game's web service (a game's server, not rebuilt): answers the commands WebServiceFacade sends, keeping rangers in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class WebServiceStandIn
{
	public const string DefaultKey = "webservice";
	private readonly HttpListener _listener = new HttpListener();
	private readonly List<Dictionary<string, string>> _received = new List<Dictionary<string, string>>();
	private readonly Random _random = new Random();

	public IReadOnlyList<Dictionary<string, string>> Received
	{
		get { return _received; }
	}

	public Dictionary<string, Dictionary<string, string>> Rangers { get; } = new Dictionary<string, Dictionary<string, string>>();

	public WebServiceStandIn(string prefix)
	{
		_listener.Prefixes.Add(prefix);
	}

	public void Start()
	{
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		_listener.Close();
	}

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = _listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			string answer = "error=bad request";
			try
			{
				lock (Rangers)
				{
					answer = Handle(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
				}
			}
			catch (FormatException)
			{
			}
			try
			{
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.Close(Encoding.UTF8.GetBytes(answer), false);
			}
			catch (Exception)
			{
				context.Response.Abort();
			}
		}
	}

	private string Handle(string body)
	{
		Dictionary<string, string> form = Parse(body, WebUtility.UrlDecode);
		string key = form.GetValueOrDefault("eK", DefaultKey);
		if (form.Remove("eParam", out string eParam))
		{
			foreach (KeyValuePair<string, string> field in Parse(Encoding.UTF8.GetString(Xor(Convert.FromBase64String(eParam), key)), WebUtility.UrlDecode))
			{
				form[field.Key] = field.Value;
			}
		}
		_received.Add(form);
		string command = form.GetValueOrDefault("command", "");
		string answer = Answer(command, form);
		bool encryptAnswer = command is "login" or "register" or "generateUsername" or "forgottenPassword" or "resetPassword" or "getStickersOwned";
		return encryptAnswer ? Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(answer), key)) : answer;
	}

	private string Answer(string command, Dictionary<string, string> f)
	{
		string F(string k)
		{
			return f.GetValueOrDefault(k, "");
		}
		string id = f.GetValueOrDefault("userId", F("userID"));
		Dictionary<string, string> r = Rangers.GetValueOrDefault(id);
		switch (command)
		{
			case "register":
				if (F("username") == "" || F("password") == "")
				{
					return "error=username and password needed";
				}
				if (Find(F("username")) != null)
				{
					return "error=username taken";
				}
				id = "" + (Rangers.Count + 1);
				Rangers[id] = new Dictionary<string, string> { ["id"] = id, ["username"] = F("username"), ["password"] = F("password"), ["parentEmail"] = F("parentEmail"), ["gender"] = F("ranger"), ["yowie"] = F("yowie"), ["avatar"] = F("avatar"), ["level"] = F("level"), ["xp"] = "0", ["crystals"] = "0", ["crystalsTotal"] = "0", ["quiz"] = "0", ["quizTotal"] = "0", ["stickersOwned"] = "", ["games"] = "{}", ["active"] = "1" };
				return "userId=" + id + "#ranger=" + Json(Rangers[id]);
			case "login":
				r = Find(F("username"));
				return r == null || r["active"] != "1" || r["password"] != F("password") ? "error=wrong username or password" : "userId=" + r["id"] + "#ranger=" + Json(r);
			case "generateUsername":
				string name = F("username");
				string[] words = F("gender") == "GIRL" ? new[] { "Clever", "Bright", "Swift", "Happy" } : new[] { "Brave", "Mighty", "Bold", "Swift" };
				while (name == "" || Find(name) != null)
				{
					name = words[_random.Next(words.Length)] + "Ranger" + _random.Next(10, 100);
				}
				return "suggestion=" + name;
			case "forgottenPassword":
				r = Find(F("username")) ?? Rangers.Values.FirstOrDefault(x => string.Equals(x["parentEmail"], F("username").Trim(), StringComparison.OrdinalIgnoreCase));
				return r == null ? "error=unknown username" : "parentEmail=" + r["parentEmail"];
			case "resetPassword" or "deactivate" or "updateRanger" or "saveCrystals" or "saveXP" or "saveQuizAnswered" or "saveGame" or "getStickersOwned" or "saveStickersOwned":
				if (r == null)
				{
					return "error=unknown user";
				}
				break;
			default:
				return "error=unknown command";
		}
		switch (command)
		{
			case "resetPassword":
				if (F("password") == "")
				{
					return "error=password needed";
				}
				r["password"] = F("password");
				return "username=" + r["username"];
			case "deactivate":
				r["active"] = "0";
				break;
			case "updateRanger":
				if (f.ContainsKey("username") && (F("username") == "" || Find(F("username")) is { } other && other != r))
				{
					return "error=username taken";
				}
				foreach (string k in new[] { "username", "yowie", "level", "avatar" }.Where(f.ContainsKey))
				{
					r[k] = F(k);
				}
				if (f.ContainsKey("ranger"))
				{
					r["gender"] = F("ranger");
				}
				break;
			case "saveCrystals":
				Add(r, "crystals", F("crystals"));
				break;
			case "saveXP":
				Add(r, "xp", F("xp"));
				break;
			case "saveQuizAnswered":
				r["quiz"] = F("quiz");
				Add(r, "quizTotal", F("total"));
				break;
			case "saveGame":
				JsonObject games = JsonNode.Parse(r["games"]).AsObject();
				games[F("gameId")] = Math.Max(Num(F("level")), games.TryGetPropertyValue(F("gameId"), out JsonNode best) ? (int)best : 0);
				r["games"] = games.ToJsonString();
				break;
			case "getStickersOwned":
				return "stickersOwned=" + r["stickersOwned"];
			case "saveStickersOwned":
				r["stickersOwned"] = F("json");
				break;
		}
		return "userId=" + r["id"];
	}

	private Dictionary<string, string> Find(string username)
	{
		return Rangers.Values.FirstOrDefault(r => string.Equals(r["username"], username, StringComparison.OrdinalIgnoreCase));
	}

	private static void Add(Dictionary<string, string> r, string k, string amount)
	{
		r[k] = "" + (Num(r[k]) + Num(amount));
		if (k == "crystals" && Num(amount) > 0)
		{
			r["crystalsTotal"] = "" + (Num(r["crystalsTotal"]) + Num(amount));
		}
	}

	private static int Num(string s)
	{
		return int.TryParse(s, out int n) ? n : 0;
	}

	private static string Json(Dictionary<string, string> r)
	{
		JsonObject o = new JsonObject { ["id"] = r["id"], ["username"] = r["username"], ["gender"] = r["gender"], ["yowie"] = r["yowie"], ["avatar"] = r["avatar"], ["quiz"] = r["quiz"], ["games"] = JsonNode.Parse(r["games"]) };
		foreach (string k in new[] { "level", "xp", "crystals", "crystalsTotal", "quizTotal" })
		{
			o[k] = Num(r[k]);
		}
		return o.ToJsonString().Replace("#", "\\u0023").Replace("=", "\\u003D");
	}

	private static Dictionary<string, string> Parse(string text, Func<string, string> decode)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in text.Split('&').Where(p => p.Length > 0))
		{
			int i = pair.IndexOf('=');
			fields[decode(i < 0 ? pair : pair.Substring(0, i))] = i < 0 ? "" : decode(pair.Substring(i + 1));
		}
		return fields;
	}

	private static byte[] Xor(byte[] bytes, string key)
	{
		byte[] k = Encoding.UTF8.GetBytes(key);
		for (int i = 0; k.Length > 0 && i < bytes.Length; i++)
		{
			bytes[i] ^= k[i % k.Length];
		}
		return bytes;
	}
}
