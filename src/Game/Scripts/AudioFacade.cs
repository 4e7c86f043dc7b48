/*
 * Plays named clips from Resources: one looping music source on this object, and sound effects
 * each on a child named after the clip, reused on later calls. muted and StopAllSfx reach only the
 * effect sources this facade created, after dropping destroyed ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds and music by name. Each sound has one AudioSource, on a child named after it.
/// </summary>
public class AudioFacade : MonoBehaviour
{
	public static AudioFacade Instance { get; private set; }

	public string music;
	private bool _muted;
	private AudioSource _musicSource;
	private List<AudioSource> _sounds = new List<AudioSource>();

	public bool muted
	{
		get { return _muted; }
		set
		{
			_muted = value;
			_musicSource.mute = value;
			// Destroyed objects compare equal to null in Unity, so this drops sources whose
			// children are gone before muting the rest.
			_sounds.RemoveAll(s => s == null);
			foreach (AudioSource source in _sounds)
			{
				source.mute = value;
			}
		}
	}

	public float musicSpeed
	{
		get { return _musicSource.pitch; }
		set { _musicSource.pitch = value; }
	}

	void Awake()
	{
		Instance = this;
		_musicSource = gameObject.AddComponent<AudioSource>();
		_musicSource.loop = true;
	}

	public AudioSource PlaySound(string soundName, Transform parent = null, float volume = 1f, float delay = 0f, bool loop = false, float pitch = 1f)
	{
		Transform holder = parent == null ? transform : parent;
		// Only a direct child of holder is found, so the same clip under another parent gets its
		// own source; a child found here is reused and not added to _sounds again.
		Transform sound = holder.Find(soundName);
		if (sound == null)
		{
			sound = new GameObject(soundName).transform;
			sound.parent = holder;
			_sounds.Add(sound.gameObject.AddComponent<AudioSource>());
		}
		AudioSource source = sound.GetComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>(soundName);
		source.volume = volume;
		source.loop = loop;
		source.pitch = pitch;
		// A new or reused source takes the current mute state, which the setter only pushes to
		// sources already tracked.
		source.mute = _muted;
		StartCoroutine(PlayAfter(source, delay));
		return source;
	}

	IEnumerator PlayAfter(AudioSource source, float delay)
	{
		// With no delay the source plays during StartCoroutine itself, before PlaySound returns.
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		source.Play();
	}

	public void StartMusic(string musicName, float fadeTime = 0f, bool restart = false, int loops = -1)
	{
		// Asking again for the track already playing keeps it going unless restart is set.
		if (musicName == music && _musicSource.isPlaying && !restart)
		{
			return;
		}
		music = musicName;
		_musicSource.clip = Resources.Load<AudioClip>(musicName);
		_musicSource.Play();
	}

	public void StopMusic(float fadeTime = 0f)
	{
		music = null;
		_musicSource.Stop();
	}

	public void StopAllSfx()
	{
		_sounds.RemoveAll(s => s == null);
		foreach (AudioSource source in _sounds)
		{
			source.Stop();
		}
	}

	public void DipMusic(int track, float duration, float level)
	{
		StartCoroutine(Dip(duration, level));
	}

	IEnumerator Dip(float duration, float level)
	{
		_musicSource.volume = level;
		yield return new WaitForSeconds(duration);
		_musicSource.volume = 1f;
	}
}
