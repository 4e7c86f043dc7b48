using UnityEngine;

/// <summary>
/// Plays sounds and music by name. Each sound has one AudioSource, on a child named after it.
/// </summary>
public class AudioFacade : MonoBehaviour
{
	public static AudioFacade Instance { get; private set; }

	public bool muted;
	public float musicSpeed = 1f;
	public string music;

	void Awake()
	{
		Instance = this;
	}

	public AudioSource PlaySound(string soundName, Transform parent = null, float volume = 1f, float delay = 0f, bool loop = false, float pitch = 1f)
	{
		Transform holder = parent == null ? transform : parent;
		Transform sound = holder.Find(soundName);
		if (sound == null)
		{
			sound = new GameObject(soundName).transform;
			sound.parent = holder;
			sound.gameObject.AddComponent<AudioSource>();
		}
		return sound.GetComponent<AudioSource>();
	}

	public void StartMusic(string musicName, float fadeTime = 0f, bool restart = false, int loops = -1)
	{
		music = musicName;
	}

	public void StopMusic(float fadeTime = 0f)
	{
		music = null;
	}

	public void StopAllSfx()
	{
		foreach (AudioSource source in GetComponentsInChildren<AudioSource>())
		{
			source.Stop();
		}
	}

	public void DipMusic(int track, float duration, float level)
	{
	}
}
