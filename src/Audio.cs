/*
 * Central audio service. It keeps one child Transform for each Type, and every clip it plays
 * becomes a child GameObject with a Sound component, named after the clip or a given name.
 * Lookups, pausing, fading and deletion all search these children, either by clip reference or by
 * object name. The master level for each type is the exposed mixer float "<Type>Volume", from
 * MinVolume -80 to MaxVolume 0, and a type counts as muted only at exactly MinVolume. The parents
 * are created in Awake, which therefore has to run before any play or lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class Audio : PrefabSingleton<Audio>
{
	public enum Type
	{
		Music, SFX, Voice, Commentary, Ambiance
	}

	[SerializeField] AudioMixer m_MasterMixer;

	Transform m_Music, m_SFX, m_Voice, m_Ambiance, m_Commentary;

	const float FadeTime = 0.2f;
	public const float MaxVolume = 0.0f;
	public const float MinVolume = -80.0f;

	void Awake()
	{
		m_Music = CreateAudioParent(Type.Music.ToString());
		m_SFX = CreateAudioParent(Type.SFX.ToString());
		m_Commentary = CreateAudioParent(Type.Commentary.ToString());
		m_Voice = CreateAudioParent(Type.Voice.ToString());
		m_Ambiance = CreateAudioParent(Type.Ambiance.ToString());

		// The AudioListener is added to this object itself.
		gameObject.AddComponent<AudioListener>();
	}

	public float GetVolume(Type type)
	{
		float vol = 0f;
		// The parameter name is built from the type, e.g. Type.Ambiance reads "AmbianceVolume".
		m_MasterMixer.GetFloat(type.ToString() + "Volume", out vol);
		return vol;
	}

	public bool IsMuted(Type type)
	{
		// Equality is exact: a level of -79.9 counts as not muted.
		return GetVolume(type) == MinVolume;
	}

	public bool IsMusicMuted()
	{
		return IsMuted(Type.Music);
	}

	public bool IsSfxMuted()
	{
		return IsMuted(Type.SFX);
	}

	public void ToggleMusic(bool mute)
	{
		SetMute(Type.Music, mute);
	}

	public void ToggleSfx(bool mute)
	{
		SetMute(Type.SFX, mute);
	}

	public void ToggleMute(Type type)
	{
		// Toggling snaps between exactly -80 and 0, so a level in between becomes muted.
		SetMute(type, !IsMuted(type));
	}

	public void SetMute(Type type, bool mute)
	{
		float level = (mute ? MinVolume : MaxVolume);
		SetMasterVolume(type.ToString() + "Volume", level);
	}

	public void SFX(AudioClip clip, bool loop, AudioMixerGroup group)
		{ Play(Type.SFX, clip, loop, 0f, group); }
	public void Voice(AudioClip clip, AudioMixerGroup group, string clipName)
		{ Play(Type.Voice, clip, false, 0f, group, clipName); }
	public void Commentary(AudioClip clip, AudioMixerGroup group)
	{
		// IsPlaying(Type) only counts child objects, so a new commentary line is dropped while any
		// commentary object exists, whether or not it is still sounding.
		if (IsPlaying(Type.Commentary) == false)
		{
			Play(Type.Commentary, clip, false, 0f, group);
		}
	}

	public void Music(AudioClip clip, bool loop, float crossfade, AudioMixerGroup group)
		{ Play(Type.Music, clip, loop, crossfade, group); }
	public void Ambiance(AudioClip clip, bool loop, AudioMixerGroup group)
		{ Play(Type.Ambiance, clip, loop, 0f, group); }

	/// <summary>
	/// A null clip is ignored. For Music, the same clip already present returns early; otherwise
	/// existing music fades over the crossfade time, or stops when crossfade is zero or less.
	/// Non-music calls pass a fade-in of 0.
	/// </summary>
	void Play(Type audioType, AudioClip clip, bool loop, float crossfade, AudioMixerGroup group, string clipName = "")
	{
		if (clip == null)
		{
			return;
		}

		if (audioType == Type.Music)
		{
			if (IsPlaying(audioType, clip))
			{
				return;
			}

			FadeAllSounds(audioType, crossfade);
		}

		Transform parent = GetAudioParent(audioType);

		// An empty name falls back to the clip's own name, which later name lookups such as
		// GetAudioSound match against.
		if (clipName == string.Empty)
		{
			clipName = clip.name;
		}
		var sound = CreateAudioSound(parent, clipName, group);
		sound.Play(clip, loop);
		sound.FadeIn(crossfade);
	}

	public void AddSound(Type type, AudioClip clip, AudioMixerGroup group)
	{
		Transform parent = GetAudioParent(type);

		// Unlike Play, which keeps the clip name's case, this names the object with the lowercased
		// clip name.
		var sound = CreateAudioSound(parent, clip.name.ToLower(), group);
		sound.AddClip(clip);
	}

	public void FadeSound(Type audioType, AudioClip clip, float length)
	{
		Sound sound = GetSound(audioType, clip);
		if (sound != null)
		{
			sound.FadeOut(length);
		}
	}

	public void FadeAllSounds(Type audioType, float fadeLength)
	{
		// A fade length of zero or less stops the sounds at once instead of fading them.
		if (fadeLength <= 0f)
		{
			StopAllSounds(audioType);
			return;
		}

		Sound[] sounds = GetSounds(audioType);
		for (int i = 0; i < sounds.Length; ++i)
		{
			sounds[i].FadeOut(fadeLength);
		}
	}

	public void StopAllSounds(Type audioType)
	{
		Sound[] sounds = GetSounds(audioType);
		for (int i = 0; i < sounds.Length; ++i)
		{
			sounds[i].Stop();
		}
	}

	public void DeleteSound(Type type, AudioClip clip)
	{
		Sound sound = GetSound(type, clip);
		if (sound != null)
		{
			sound.DestroySound();
		}
	}

	public void DeleteSound(Type type, string clip)
	{
		Sound sound = GetAudioSound(type, clip);
		if (sound != null)
		{
			sound.DestroySound();
		}
	}

	public void DeleteAllSounds(Type type, string clip)
	{
		// Matches object names exactly on a copy of the list; the i-- after RemoveAt keeps the
		// index on the element that moved into the slot. With names [a, b, b] and clip b, index 1
		// is removed twice.
		var sounds = GetSounds(type).ToList();

		for (int i = 0; i < sounds.Count; i++)
		{
			if (sounds[i].name == clip)
			{
				sounds[i].DestroySound();
				sounds.RemoveAt(i);
				i--;
			}
		}
	}

	public void DeleteAllSounds(Type type)
	{
		var sounds = GetSounds(type).ToList();

		// The increment i--, i++ leaves i at 0, so each pass destroys and removes the first entry
		// until the list is empty.
		for (int i = 0; i < sounds.Count; i--, i++)
		{
			sounds[i].DestroySound();
			sounds.RemoveAt(i);
		}
	}

	public void StartAllSounds(Type audioType)
	{
		Sound[] sounds = GetSounds(audioType);
		for (int i = 0; i < sounds.Length; ++i)
		{
			sounds[i].ResumeSound();
		}
	}

	/// <summary>
	/// Here state true resumes and false pauses, across all five types.
	/// </summary>
	public void PauseAll(bool state)
	{
		TogglePause(Type.Ambiance, state);
		TogglePause(Type.Commentary, state);
		TogglePause(Type.Music, state);
		TogglePause(Type.SFX, state);
		TogglePause(Type.Voice, state);
	}

	public void TogglePause(Type audioType, bool state)
	{
		Sound[] sounds = GetSounds(audioType);
		for (int i = 0; i < sounds.Length; ++i)
		{
			if (state == false)
			{
				sounds[i].PauseSound();
			}
			else
			{
				sounds[i].ResumeSound();
			}
		}
	}

	/// <summary>
	/// True when a sound object holding this clip exists, not necessarily one that is audible.
	/// </summary>
	public bool IsPlaying(Type audioType, AudioClip clip)
	{
		Sound sound = GetSound(audioType, clip);
		if (sound != null)
		{
			return true;
		}
		return false;
	}

	public bool IsPlaying(Type audioType, string clip)
	{
		Sound sound = GetAudioSound(audioType, clip);
		if (sound != null)
		{
			return true;
		}
		return false;
	}

	public bool IsPlaying(Type audioType)
	{
		Transform parent = GetAudioParent(audioType);

		if (parent.childCount == 0)
		{
			return false;
		}

		return true;
	}

	Sound GetSound(Type audioType, AudioClip clip)
	{
		// Returns the first child whose Clip is the same reference, or null if there is none.
		Sound[] sounds = GetAudioParent(audioType).GetComponentsInChildren<Sound>();

		for (int i = 0; i < sounds.Length; ++i)
		{
			if (sounds[i].Clip == clip)
			{
				return sounds[i];
			}
		}
		return null;
	}

	Sound[] GetSounds(Type audioType)
	{
		return GetAudioParent(audioType).GetComponentsInChildren<Sound>();
	}

	Transform GetAudioParent(Type audioType)
	{
		switch (audioType)
		{
			case Type.Music:
				return m_Music;
			case Type.SFX:
				return m_SFX;
			case Type.Voice:
				return m_Voice;
			case Type.Ambiance:
				return m_Ambiance;
			case Type.Commentary:
				return m_Commentary;
		}
		// Reached only for a value outside the enum; callers then get a null parent.
		return null;
	}

	Transform CreateAudioParent(string name)
	{
		Transform parent = new GameObject(name).transform;
		parent.SetParent(transform);

		return parent;
	}

	Sound CreateAudioSound(Transform parent, string name, AudioMixerGroup group)
	{
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(parent);
		var sound = obj.AddComponent<Sound>();
		// Every sound is wired to the master mixer and the given group, which is how ambiance and
		// commentary land on their own mixer groups.
		sound.AssignMixer(m_MasterMixer, group);

		return sound;
	}

	public Sound GetAudioSound(Type type, string name)
	{
		var parent = GetAudioParent(type);

		var sound = parent.FindComponent<Sound>(name);

		return sound;
	}

	public List<Sound> GetAudioSounds(Type type, string name)
	{
		var parent = GetAudioParent(type);

		var sounds = parent.FindComponents<Sound>(name);

		return sounds;
	}

	public List<Sound> GetAllSounds(Type type)
	{
		var parent = GetAudioParent(type);

		return parent.FindComponents<Sound>();
	}

	public void SetMasterVolume(string channel, float volume)
	{
		m_MasterMixer.SetFloat(channel, volume);
	}

	public void AdjustVolume(Type type, AudioClip clip, float volume, float speed, Action callback = null)
	{
		Sound sound = GetSound(type, clip);

		if (sound != null)
		{
			sound.SetVolume(volume, speed, callback);
		}
	}

	public float GetVolume(Type type, AudioClip clip)
	{
		var sound = GetSound(type, clip);

		if (sound != null)
		{
			return sound.Volume;
		}
		// A missing sound also gives 0, so this result cannot tell "not found" apart from a sound
		// whose volume is 0.
		return 0f;
	}
}
