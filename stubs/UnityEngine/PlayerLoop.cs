// Stand-in for the Unity engine's player loop (UnityEngine): the host (the Player example, a test) sets the
// input and calls PlayerLoop.RunFrame(); each frame runs Start, FixedUpdate (rigidbodies, agents, then
// OnTriggerEnter/OnCollisionEnter where a sphere collider starts to overlap another and one has a rigidbody),
// Update, coroutines and invokes, OnGUI, end-of-frame coroutines, then the destroys of the frame. A prefab the
// host builds with PlayerLoop.Prefab stays out of the scene, as an asset does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			string key = type.FullName + ":" + name;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			}
			return methods[key] = m;
		}

		internal static void Call(Component c, string name, object arg = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null || m.GetParameters().Length > (arg == null ? 0 : 1)) return;
			try
			{
				var routine = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }) as IEnumerator;
				if (routine != null && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled);
		}

		public static void RunFrame()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour b in Live().Where(b => !b.started).ToArray())
			{
				b.started = true;
				if (b.isActiveAndEnabled) Call(b, "Start");
			}
			foreach (GameObject g in objects.ToArray().Where(g => g.activeInHierarchy))
			{
				foreach (Component c in g.components.ToArray()) (c as Simulated)?.Step(Time.deltaTime);
			}
			Contacts();
			foreach (MonoBehaviour b in Live().ToArray()) if (b.isActiveAndEnabled) Call(b, "Update");
			foreach (var invoke in invokes.Where(i => i.Key <= Time.time).ToArray())
			{
				invokes.Remove(invoke);
				invoke.Value();
			}
			Resume(false);
			GUI.BeginFrame();
			foreach (MonoBehaviour b in Live().ToArray()) if (b.isActiveAndEnabled) Call(b, "OnGUI");
			Resume(true);
			foreach (Object o in destroyQueue.ToArray()) o.DoDestroy();
			destroyQueue.Clear();
			Input.EndFrame();
		}

		public static GameObject Prefab(string name)
		{
			return new GameObject(name) { inScene = false };
		}

		public static void Restart()
		{
			Time.time = 0;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		static void Contacts()
		{
			Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.GetComponent<Rigidbody>(), rb = b.GetComponent<Rigidbody>();
					if (!ra && !rb || !Overlap(a, b)) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					Vector3 v = (ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero);
					Raise(a, trigger ? (object)b : new Collision { transform = b.transform, relativeVelocity = v });
					Raise(b, trigger ? (object)a : new Collision { transform = a.transform, relativeVelocity = -v });
				}
			}
			touching = now;
		}

		static bool Overlap(Collider a, Collider b)
		{
			// Only a sphere against another collider can ever overlap in this stub, so two boxes
			// never touch, unlike Unity, which detects contacts between any collider shapes.
			SphereCollider s = a as SphereCollider ?? b as SphereCollider;
			if (!s) return false;
			Vector3 centre = s.transform.position;
			return Vector3.Distance((s == a ? b : a).Closest(centre), centre) < s.scaledRadius;
		}

		static void Raise(Collider to, object arg)
		{
			foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToArray()) Call(b, arg is Collider ? "OnTriggerEnter" : "OnCollisionEnter", arg);
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.owner.destroyed || !routines.Contains(co)) routines.Remove(co);
				else if (co.endOfFrame == endOfFrame && (co.waitUntil == null || co.waitUntil())) co.Step();
			}
		}
	}

	internal interface Simulated
	{
		void Step(float dt);
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Func<bool> waitUntil;
		internal bool endOfFrame, done;

		internal void Step()
		{
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more)
			{
				done = true;
				PlayerLoop.routines.Remove(this);
				return;
			}
			object y = routine.Current;
			endOfFrame = y is WaitForEndOfFrame;
			waitUntil = null;
			if (y is WaitForSeconds)
			{
				float until = Time.time + ((WaitForSeconds)y).seconds;
				waitUntil = () => Time.time >= until;
			}
			else if (y is WWW) waitUntil = () => ((WWW)y).isDone;
			else if (y is IEnumerator) y = owner.StartCoroutine((IEnumerator)y);
			if (y is Coroutine) waitUntil = () => ((Coroutine)y).done;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public static class Time
	{
		public const float step = 0.02f;
		static Stopwatch clock = Stopwatch.StartNew();
		public static float time { get; internal set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1f;

		public static float realtimeSinceStartup
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		internal static void Advance()
		{
			// deltaTime is a fixed step times timeScale on every frame, unlike Unity, which
			// measures the real time between frames; 0.02 at scale 1 gives exactly 50 frames per
			// second of game time.
			deltaTime = step * timeScale;
			time += deltaTime;
		}
	}

	public static class Input
	{
		static HashSet<int> buttons = new HashSet<int>(), buttonsBefore = new HashSet<int>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled, simulateMouseWithTouches;
		public static string inputString = "";
		static string typed = "";

		public static void SetMouseButton(int button, bool down)
		{
			if (down) buttons.Add(button);
			else buttons.Remove(button);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down) keys.Add(key);
			else keys.Remove(key);
		}

		public static void Type(string characters)
		{
			typed += characters;
		}

		internal static void BeginFrame()
		{
			inputString = typed;
			typed = "";
		}

		internal static void EndFrame()
		{
			buttonsBefore = new HashSet<int>(buttons);
			keysBefore = new HashSet<KeyCode>(keys);
			inputString = "";
		}

		public static bool GetMouseButton(int button)
		{
			return buttons.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return buttons.Contains(button) && !buttonsBefore.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !buttons.Contains(button) && buttonsBefore.Contains(button);
		}

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key) && !keysBefore.Contains(key);
		}
	}

	public enum KeyCode
	{
		None, Backspace, Return, Escape, Space, A, D, S, W, Keypad2, Keypad4, UpArrow, DownArrow, RightArrow, LeftArrow
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			// The context is ignored here; Unity uses it to link the message to that object in the
			// editor.
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class GUI
	{
		static int controlId, focused = -1;

		internal static void BeginFrame()
		{
			controlId = 0;
			if (Input.GetMouseButtonDown(0)) focused = -1;
		}

		static string Field(Rect position, string text)
		{
			int id = ++controlId;
			if (Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y))) focused = id;
			if (focused != id) return text;
			foreach (char c in Input.inputString)
			{
				if (c == '\b') text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
				else if (c >= ' ') text += c;
			}
			return text;
		}

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			return Field(position, text);
		}

		public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style)
		{
			// Draws nothing, so maskChar and style go unused; Unity draws the field with each
			// character masked. Only the returned text matches Unity's behaviour.
			return Field(position, password);
		}

		/// <summary>
		/// Empty body: nothing is drawn, unlike Unity, which draws the text.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}

	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUISkin : Object
	{
		Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle style;
			// An unknown name adds and returns a new default style, unlike Unity, whose FindStyle
			// returns null.
			if (!styles.TryGetValue(styleName, out style)) styles[styleName] = style = new GUIStyle();
			return style;
		}
	}
}
