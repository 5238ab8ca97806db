/*
 * Drives the ambient crowd and gym sounds through three groups of one audio mixer. Clips are
 * loaded by name from an asset bundle, handed to the Audio singleton, and faded by tweening
 * exposed mixer parameters. Screen changes set gym levels. Fight events go through Arena, which
 * loads the looping crowd for any arena type other than None and then runs a callback that usually
 * calls Cheer. The rest of the class indexes the group list built in Awake as 0 to 2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using LanbeTia.Unity.Mmaf;

public class AmbianceManager : PrefabSingleton<AmbianceManager>
{
	[SerializeField] AudioMixer m_Mixer;
	/// <summary>
	/// Min and Max are written straight into mixer float parameters; in integer division Min / 2 is
	/// -40, the half level used for lowered and outer-gym ambience.
	/// </summary>
	const int Min = -80;
	const int Max = 0;
	const int MaxBase = 0;

	/// <summary>
	/// Filled in Awake in GroupNames order; LoadArea pairs names[i] with m_Groups[i], so a call to
	/// it can pass at most as many names as there are groups.
	/// </summary>
	List<AudioMixerGroup> m_Groups;

	/// <summary>
	/// These names are used twice: as mixer group paths in Awake, and as suffixes of exposed
	/// parameter names, e.g. "Ambiance" + "Secondary" gives "AmbianceSecondary".
	/// </summary>
	static List<string> GroupNames = new List<string>() { "Primary", "Secondary", "Tertiary" };

	void Awake()
	{
		if (m_Mixer != null)
		{
			m_Groups = new List<AudioMixerGroup>();
			for (int i = 0; i < GroupNames.Count; i++)
			{
				var group = m_Mixer.FindMatchingGroups(GroupNames[i])[0];
				if (group != null)
				{
					m_Groups.Add(group);
				}
				else
				{
					Debug.LogError("Group was NULL in AmbianceMan");
				}
			}
		}
		else
		{
			Debug.LogError("Mixer was NULL in AmbianceMan");
		}
	}

	/// <summary>
	/// When the ambiance master volume is exactly Min, nothing loads but the callback still runs,
	/// so tasks that wait on it still finish. Otherwise the name "crowd_loop" loads
	/// "audio/ambiance/crowd_loop.wav" from the "audio/ambiance" bundle. A null clip logs an error
	/// and leaves the callback uncalled.
	/// </summary>
	void LoadAmbiance(string musicName, bool loop, AudioMixerGroup group, Action callback)
	{
		if (Audio.Instance.GetVolume(Audio.Type.Ambiance) != Min)
		{
			Assets.LoadAsset<AudioClip>(this, "audio/ambiance", string.Format("audio/ambiance/{0}.wav", musicName), (AudioClip arg) =>
				{
					if (arg != null)
					{
						Audio.Instance.Ambiance(arg, loop, group);
						callback.AttemptInvoke();
					}
					else
					{
						Debug.LogError("Music was Null : " + string.Format("audio/ambiance/{0}.wav", musicName));
					}
				});
		}
		else
		{
			callback.AttemptInvoke();
		}
	}

	ArenaType m_CurrentArea = ArenaType.None;
	ArenaType m_OldArea = ArenaType.None;
	void LoadArea(bool loop, Action callback, params string[] names)
	{
		// Reloads only when the arena type changed since the last load or the first named sound is
		// missing; otherwise it just runs the callback.
		if ((m_OldArea != m_CurrentArea) || (Audio.Instance.GetAudioSound(Audio.Type.Ambiance, names[0]) == null))
		{
			// Captures the names of the current ambiance before loading, so that only those are
			// destroyed once the new clips are ready.
			var oldAmbiance = GetCurrentAmbiance();

			m_OldArea = m_CurrentArea;

			// The completion action goes to Task along with names.Length, and each load below
			// reports to it through task.Increment.
			Task task = new Task(names.Length, () =>
				{
					DestroyOldAmbiance(oldAmbiance);
					// All three channels are set to Min before the new sounds start, so they begin
					// silent until a later SetChannelVolume raises them.
					MuteAllChannels();

					for (int i = 0; i < names.Length; i++)
					{
						Sound sound = Audio.Instance.GetAudioSound(Audio.Type.Ambiance, names[i]);

						if (sound != null)
						{
							sound.Play(true);
						}
					}

					callback.AttemptInvoke();
				});

			for (int i = 0; i < names.Length; i++)
			{
				LoadAmbiance(names[i], loop, m_Groups[i], task.Increment);
			}
		}
		else
		{
			callback.AttemptInvoke();
		}
	}

	/// <summary>
	/// Returns the GameObject names of the ambiance sounds; Audio names each sound object after its
	/// clip unless given another name.
	/// </summary>
	List<string> GetCurrentAmbiance()
	{
		var oldAmbiance = new List<string>();

		var sounds = Audio.Instance.GetAllSounds(Audio.Type.Ambiance);

		sounds.ForEach(s =>
			{
				oldAmbiance.Add(s.name);
			});

		return oldAmbiance;
	}

	void DestroyOldAmbiance(List<string> oldAmbiance)
	{
		oldAmbiance.ForEach(oA =>
			{
				Audio.Instance.DeleteSound(Audio.Type.Ambiance, oA);
			});
	}

	public void StopAmbiance()
	{
		var oldAmbiance = GetCurrentAmbiance();
		DestroyOldAmbiance(oldAmbiance);
	}

	public void CleanUp()
	{
		Audio.Instance.DeleteAllSounds(Audio.Type.Ambiance);
	}

	void SetChannelVolume(int index, float end, float duration)
	{
		// Builds the exposed parameter name, e.g. index 0 gives "AmbiancePrimary".
		string channel = Audio.Type.Ambiance.ToString() + GroupNames[index];

		float start = 1000f;

		if (start == end)
		{
			return;
		}

		// The fade starts from the parameter's current value, so it continues from wherever an
		// earlier fade or mute left the channel.
		m_Mixer.GetFloat(channel, out start);

		// A linear tween runs from start to end over duration and writes each step into the
		// channel parameter.
		var tween = this.Create<ValueTween>(duration, EaseType.Linear);
		tween.Initialise(start, end, time =>
			{
				m_Mixer.SetFloat(channel, time);
			});
	}

	void MuteAllChannels()
	{
		// Stops running tweens first; otherwise a fade started by SetChannelVolume could keep
		// writing to a channel after it has been muted.
		this.StopAllTweens();

		MuteChannel(0);
		MuteChannel(1);
		MuteChannel(2);
	}

	void MuteChannel(int index)
	{
		// Adding the enum to a string uses its ToString, which gives the same parameter name that
		// SetChannelVolume builds.
		m_Mixer.SetFloat(Audio.Type.Ambiance + GroupNames[index], Min);
	}

	/// <summary>
	/// Fades all three channels to -40 over 2 seconds; LowerToNoVolume below goes to -80 over 0.5
	/// seconds.
	/// </summary>
	public void LowerVolume()
	{
		this.StopAllTweens();
		SetChannelVolume(0, Min / 2, 2f);
		SetChannelVolume(1, Min / 2, 2f);
		SetChannelVolume(2, Min / 2, 2f);
	}

	public void LowerToNoVolume()
	{
		this.StopAllTweens();
		SetChannelVolume(0, Min, 0.5f);
		SetChannelVolume(1, Min, 0.5f);
		SetChannelVolume(2, Min, 0.5f);
	}

	/// <summary>
	/// Screen names not listed here leave the ambiance as it is.
	/// </summary>
	public void ToScreen(string screen)
	{
		switch (screen)
		{
			case "GymHud":
				InnerGym();
				break;
			case "ChallengeHud":
			case "AccoladeHud":
			case "CombatSelectHud":
			case "LeagueHud":
			case "TournamentMapHud":
			case "TournamentGridHud":
			case "FighterProfileHud":
			case "SkillHud":
			case "TrainingSelectHud":
			case "TrainingRewardsHud":
			case "LeaderboardHud":
			case "ShopHud":
				OuterGym();
				break;
			case "CombatOverviewHud":
			case "CombatRewardsHud":
			case "CombatHud":
			case "CombatStatsHud":
				FightIntro();
				break;
			case "FighterManagementHud":
				StopAmbiance();
				break;
		}
	}

	/// <summary>
	/// InnerGym and OuterGym both play the looping gym clip on group 0. InnerGym fades it to Max
	/// over 1 second and OuterGym to -40. When the clip already exists, only the fade runs.
	/// </summary>
	void InnerGym()
	{
		string bundleName = "gymambience";

		if (Audio.Instance.GetAudioSound(Audio.Type.Ambiance, bundleName) == null)
		{
			var oldAmbiance = GetCurrentAmbiance();
			// The previous ambiance is destroyed only after the gym clip has loaded, or
			// immediately when ambiance is muted and LoadAmbiance invokes the callback without
			// loading.
			LoadAmbiance(bundleName, true, m_Groups[0], () =>
				{
					DestroyOldAmbiance(oldAmbiance);
					SetChannelVolume(0, Max, 1f);
				});
		}
		else
		{
			SetChannelVolume(0, Max, 1f);
		}
	}

	void OuterGym()
	{
		string bundleName = "gymambience";

		if (Audio.Instance.GetAudioSound(Audio.Type.Ambiance, bundleName) == null)
		{
			var oldAmbiance = GetCurrentAmbiance();
			LoadAmbiance(bundleName, true, m_Groups[0], () =>
				{
					DestroyOldAmbiance(oldAmbiance);
					SetChannelVolume(0, Min / 2, 1f);
				});
		}
		else
		{
			SetChannelVolume(0, Min / 2, 1f);
		}
	}

	public void SetArenaSize(ArenaType type)
	{
		// Stored for Arena, and compared against m_OldArea in LoadArea to decide whether the crowd
		// must be reloaded.
		m_CurrentArea = type;
	}

	void Arena(Action callback)
	{
		// ArenaType.None plays no crowd and only runs the callback.
		switch (m_CurrentArea)
		{
			case not ArenaType.None:
				LoadArea(true, callback, "crowd_loop");
				break;
			default:
				callback.AttemptInvoke();
				break;
		}
	}

	public void FightIntro()
	{
		// Raises the crowd on group 0 to full and silences the cheer group 1.
		Arena(() =>
			{
				SetChannelVolume(0, Max, 1f);
				MuteChannel(1);
			});
	}

	public void AnnouncerIntro()
	{
		Arena(() =>
			{
				Cheer();
			});
	}

	public void RoundStart()
	{
		Arena(() =>
			{
				Cheer();
			});
	}

	public void RoundEnd()
	{
		Arena(() =>
			{
				Cheer();
			});
	}

	public void IBR()
	{
		Arena(() =>
			{
				Cheer();
			});
	}

	public void Descision()
	{
		Arena(() =>
			{
				SetChannelVolume(0, Max, 2f);
				Cheer();
			});
	}

	public void MinigameTriggered()
	{
		Arena(() =>
			{
				Cheer();
			});
	}

	public void Damage(int damage)
	{
		Arena(() =>
			{
				// Damage below 2 still runs Arena, which may load the crowd, but gives no cheer or
				// volume change.
				if (damage >= 2)
				{
					SetChannelVolume(0, Max, 0.25f);
					Cheer();
				}
			});
	}

	/// <summary>
	/// The arena crowd cheers; there is one cheer clip, so the type and loop flag pick nothing
	/// here.
	/// </summary>
	public void LargeCheer(int type = 0, bool loop = false)
	{
		Arena(() =>
			{
				Cheer();
			});
	}

	public void MediumCheer(int type, bool loop)
	{
		Arena(() =>
			{
				Cheer();
			});
	}

	public void Cheer()
	{
		// Stops this component's coroutines and tweens before a new cheer starts its own fade and
		// delayed fade.
		StopAllCoroutines();
		this.StopAllTweens();

		string bundleName = "crowd_cheer";

		// Removes every earlier cheer object with this name, so only the newly loaded cheer
		// remains under the ambiance parent.
		Audio.Instance.DeleteAllSounds(Audio.Type.Ambiance, bundleName);

		// The cheer plays once on group 1: it rises to Max over 0.5 seconds, waits 4 seconds, then
		// fades to Min over 4 seconds.
		LoadAmbiance(bundleName, false, m_Groups[1], () =>
			{
				SetChannelVolume(1, Max, 0.5f);

				this.WaitFor(4f, () =>
					{
						SetChannelVolume(1, Min, 4f);
					});
			});
	}
}
