// Stand-in for the rest of the Unity engine (UnityEngine) that the game calls: cameras, physics, rendering,
// animation and audio as plain data holders, plus the little the jobs rest on (raycasts against sphere and box
// colliders, rigidbodies moving by their velocity, agents walking straight, camera point conversion),
// Resources reading the game's Resources folder, PlayerPrefs kept in a file, and WWW doing real requests in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor, isWebPlayer;
		public static bool isPlaying = true;
		public static int targetFrameRate = -1;
		public static string loadedLevelName = "";
		public static string dataPath = AppContext.BaseDirectory;
		public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Yowie");

		public static Dictionary<string, Action> levels = new Dictionary<string, Action>();

		public static void Quit()
		{
			// Only logs here; Unity's Application.Quit closes the player.
			Debug.Log("Application.Quit");
		}

		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			Action build;
			// A name with no builder in levels only changes loadedLevelName, whereas Unity loads
			// the scene itself.
			if (levels.TryGetValue(name, out build))
			{
				build();
			}
		}
	}

	public static class PlayerPrefs
	{
		static string file
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> values
		{
			get { return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>(); }
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static string GetString(string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : "";
		}

		public static void SetString(string key, string value)
		{
			Dictionary<string, string> all = values;
			all[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			// Each SetString rewrites the whole file at once, while Unity keeps changes in memory
			// until PlayerPrefs.Save or quit.
			File.WriteAllText(file, JsonSerializer.Serialize(all));
		}
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool fullScreen;

		public static Resolution[] resolutions
		{
			// Lists only the current size, while Unity lists each full-screen resolution the
			// monitor supports.
			get { return new[] { new Resolution { width = width, height = height } }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Empty body: the quality level never changes, unlike in Unity.
		/// </summary>
		public static void SetQualityLevel(int index)
		{
		}
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// Plays nothing and reports true at once.
			return true;
		}
	}

	public enum FullScreenMovieControlMode { Full, CancelOnInput }

	public enum FullScreenMovieScalingMode { AspectFit }

	public class TouchScreenKeyboard
	{
		public bool active;
		public string text;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			return new TouchScreenKeyboard { text = text, active = true };
		}
	}

	public enum TouchScreenKeyboardType { Default }

	public struct LayerMask
	{
		static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "GUI", "GUI3D" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}
	}

	public class LightmapSettings
	{
		public static LightProbes lightProbes;
	}

	public class LightProbes : Object
	{
		public int count;
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	public class ExecuteInEditMode : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f;
		public bool orthographic;
		public int cullingMask = -1;

		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
		}

		public float aspect
		{
			get { return Screen.width / (float)Screen.height; }
		}

		Rect? _pixelRect;

		public Rect pixelRect
		{
			get { return _pixelRect ?? new Rect(0, 0, Screen.width, Screen.height); }
			set { _pixelRect = value; }
		}

		float focal
		{
			get { return 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = orthographic ? p.x / (orthographicSize * aspect) : p.x * focal / (aspect * p.z);
			float y = orthographic ? p.y / orthographicSize : p.y * focal / p.z;
			return new Vector3((x + 1f) / 2f * Screen.width, (y + 1f) / 2f * Screen.height, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
			Vector3 p = orthographic ? new Vector3(x * orthographicSize * aspect, y * orthographicSize, position.z) : new Vector3(x * aspect * position.z / focal, y * position.z / focal, position.z);
			return transform.position + transform.rotation * p;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, orthographic ? 0f : 1f));
			return orthographic ? new Ray(origin, transform.forward) : new Ray(transform.position, origin - transform.position);
		}
	}

	public class Light : Behaviour
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			// Only sets the flag: no sound is made, and nothing clears the flag when a clip would
			// end.
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;

		internal virtual float Hit(Ray ray)
		{
			// Colliders other than sphere and box never report a ray hit, while Unity also tests
			// its other collider types.
			return -1f;
		}

		internal virtual Vector3 Closest(Vector3 point)
		{
			return transform.position;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float scaledRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
		}

		internal override Vector3 Closest(Vector3 point)
		{
			Vector3 d = point - transform.position;
			return d.magnitude <= scaledRadius ? point : transform.position + d.normalized * scaledRadius;
		}

		internal override float Hit(Ray ray)
		{
			float r = scaledRadius;
			Vector3 oc = ray.origin - transform.position;
			float b = Vector3.Dot(oc, ray.direction), d = b * b - (oc.sqrMagnitude - r * r);
			if (d < 0) return -1f;
			float t = -b - Mathf.Sqrt(d);
			// A ray that starts inside the sphere returns the exit distance, so it counts as a
			// hit. Unity's raycasts do not detect a collider that contains the ray's origin; the
			// box test below does the same through far.
			return t >= 0 ? t : -b + Mathf.Sqrt(d);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Vector3 Closest(Vector3 point)
		{
			Vector3 p = transform.InverseTransformPoint(point);
			return transform.TransformPoint(new Vector3(Mathf.Clamp(p.x, -size.x / 2f, size.x / 2f), Mathf.Clamp(p.y, -size.y / 2f, size.y / 2f), Mathf.Clamp(p.z, -size.z / 2f, size.z / 2f)));
		}

		internal override float Hit(Ray ray)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float near = float.MinValue, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, h = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2f;
				if (Mathf.Abs(di) < 1e-8f)
				{
					if (Mathf.Abs(oi) > h) return -1f;
					continue;
				}
				float t1 = (-h - oi) / di, t2 = (h - oi) / di;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || far < 0) return -1f;
			return Vector3.Distance(ray.origin, transform.TransformPoint(o + d * (near >= 0 ? near : far)));
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			// Layers are ignored, so colliders on Ignore Raycast are hit too, unlike under Unity's
			// default layer mask.
			foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
			{
				float t = c.Hit(ray);
				if (t >= 0 && t <= distance && t < hitInfo.distance) hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), distance = t };
			}
			return hitInfo.collider != null;
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; set; }
		public Transform transform { get; set; }
	}

	public class Rigidbody : Component, Simulated
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		void Simulated.Step(float dt)
		{
			if (isKinematic) return;
			// Gravity always applies to a non-kinematic body, and nothing collides or drags. Unity
			// also honours useGravity, drag and collisions.
			velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
		}
	}

	public class NavMeshAgent : Behaviour, Simulated
	{
		public float speed = 3.5f;
		Vector3? target;

		public Vector3 destination
		{
			get { return target ?? transform.position; }
			set { target = value; }
		}

		public float remainingDistance
		{
			get { return Vector3.Distance(transform.position, destination); }
		}

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			return true;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			target = null;
			return true;
		}

		void Simulated.Step(float dt)
		{
			if (!enabled) return;
			Vector3 to = destination - transform.position;
			// Walks in a straight line at speed and ignores any navmesh; SetDestination always
			// returns true.
			transform.position = to.magnitude <= speed * dt ? destination : transform.position + to.normalized * speed * dt;
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState();
				return state;
			}
		}

		public bool Play(string animation)
		{
			playing = animation;
			return true;
		}
	}

	public class AnimationState
	{
		public float speed = 1f, normalizedSpeed;
	}

	public class Animator : Behaviour
	{
		public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		int state;

		public static int StringToHash(string name)
		{
			// string.GetHashCode is randomised per process on .NET, so these hashes differ between
			// runs, unlike Unity's fixed hash.
			return name.GetHashCode();
		}

		public void Play(string stateName)
		{
			state = StringToHash(stateName);
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName);
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = state };
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash;
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public float maxEmission, maxSize, minSize;
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Returns a new shader for any name, while Unity returns null when no shader has that
			// name.
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		public Texture mainTexture;

		public Material(Shader shader)
		{
		}

		public Material(Material source)
		{
			values = new Dictionary<string, object>(source.values);
			mainTexture = source.mainTexture;
			name = source.name;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Color GetColor(string propertyName)
		{
			object value;
			return values.TryGetValue(propertyName, out value) ? (Color)value : Color.white;
		}

		public void SetColor(string propertyName, Color color)
		{
			values[propertyName] = color;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			values[propertyName] = vector;
		}
	}

	public class Renderer : Behaviour
	{
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced;

		public Material sharedMaterial
		{
			get { return sharedMaterials.FirstOrDefault(); }
			set { sharedMaterials = new[] { value }; }
		}

		public Material material
		{
			get { return materials[0]; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				if (sharedMaterials.Length == 0) sharedMaterials = new[] { new Material((Shader)null) };
				if (!instanced) sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
				instanced = true;
				return sharedMaterials.ToArray();
			}
			set { sharedMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Array.Resize(ref positions, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
		public Color[] colors;

		public void RecalculateNormals()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public void Compress(bool highQuality)
		{
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object asset;
			if (loaded.TryGetValue(path, out asset)) return asset;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			string ext = Path.GetExtension(file ?? "").ToLowerInvariant();
			// A missing file gives a GameObject rather than null, and images become blank 8 by 8
			// textures. Unity returns null for a missing path and loads real pixels.
			if (file == null) asset = new GameObject(Path.GetFileName(path)) { inScene = false };
			else if (ext == ".png" || ext == ".jpg") asset = new Texture2D(8, 8);
			else if (ext == ".shader") asset = new Shader();
			else asset = new TextAsset { text = File.ReadAllText(file) };
			asset.name = Path.GetFileName(path);
			return loaded[path] = asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			T asset = Load(path) as T;
			if (asset == null)
			{
				// Instead of returning null as Unity does, this creates and caches an empty T when
				// the path gives nothing of that type.
				asset = Activator.CreateInstance<T>();
				asset.name = Path.GetFileName(path);
				loaded[path] = asset;
			}
			return asset;
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient();
		Task<byte[]> request;
		public string url { get; private set; }

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			request = Task.Run(() => Fetch(url, form));
		}

		static async Task<byte[]> Fetch(string url, WWWForm form)
		{
			if (url.StartsWith("file://")) return File.ReadAllBytes(new Uri(url).LocalPath);
			HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsByteArrayAsync();
		}

		public bool isDone
		{
			get { return request.IsCompleted; }
		}

		public float progress
		{
			// Jumps from 0 to 1, while Unity reports partial progress during a download.
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get { return request.IsFaulted ? request.Exception.InnerException.Message : null; }
		}

		public byte[] bytes
		{
			get { return request.IsCompletedSuccessfully ? request.Result : new byte[0]; }
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}

		public Texture2D texture
		{
			// Always a new blank 8 by 8 texture, not decoded from the downloaded bytes as in
			// Unity.
			get { return new Texture2D(8, 8); }
		}

		public AssetBundle assetBundle
		{
			// Always null here, unlike Unity.
			get { return null; }
		}

		public void Dispose()
		{
		}
	}
}

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName)
		{
		}
	}
}
