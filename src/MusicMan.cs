/*
 * Chooses and plays background music per screen or scene through the shared Audio singleton and an
 * AudioMixer. Each public entry point maps to an asset folder and a file name. SingleArea, or
 * LoadArea for several layered tracks, asks LoadMusic to load each clip and register it as a Music
 * sound on a mixer group. Once loading completes, it deletes the music that was present before,
 * mutes the channels and starts the new tracks. m_CurrentArea is the state these paths share, and
 * Awake must fill m_Groups before any load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using LanbeTia.Unity.Mmaf;

public class MusicMan : PrefabSingleton<MusicMan>
{
    private const string LoadingPath = "loading";
    private const string StorePath = "store";
    private const string LeaderboardPath = "leaderboards";
    private const string TrainingPath = "training";
    private const string LeaguePath = "league";
    private const string CombatPath = "combat";
    private const string MiscPath = "misc";

    [SerializeField] private AudioMixer m_Mixer;
    /// <summary>
    /// Mixer groups in GroupNames order; index 0 is the channel SingleArea plays on and unmutes.
    /// </summary>
    private List<AudioMixerGroup> m_Groups;
    private static List<string> GroupNames = new List<string>
    {
        "Primary", "Secondary", "Tertiary"
    };

    /// <summary>
    /// Area last loaded by LoadArea; SingleArea and CleanUp reset it to empty so a later LoadArea
    /// with any area reloads.
    /// </summary>
    private string m_CurrentArea = string.Empty;

    //===========================================================================
    //                             Private

    private void Awake()
    {
        m_Groups = new List<AudioMixerGroup>();
        if (m_Mixer != null)
        {
            // A group found as null is skipped with an error, so later entries shift down and
            // m_Groups can end up shorter than GroupNames.
            for (int count = 0; count < GroupNames.Count; count++)
            {
                var group = m_Mixer.FindMatchingGroups(GroupNames[count])[0];
                if (group != null)
                {
                    m_Groups.Add(group);
                }
                else
                {
                    Debug.LogError("Group was NULL in MusicMan");
                }
            }
        }
        else
        {
            Debug.LogError("Mixer was NULL in MusicMan");
        }
    }

    public void StopAllMusic()
    {
        Audio.Instance.FadeAllSounds(Audio.Type.Music, 2);
        // The name list is read inside the callback rather than at call time, so it covers
        // whatever music exists when the callback runs.
        this.WaitFor(2, ()=> { DeleteCurrentMusic(GetCurrentMusic()); });
    }

    private void MuteChannel(int index)
    {
        // The exposed parameter name is the music type's string form followed by the group name;
        // -80 is the Unity mixer's lowest attenuation in decibels, silencing the channel.
        m_Mixer.SetFloat(Audio.Type.Music + GroupNames[index], -80f);
    }
    
    private void UnmuteChannel(int index)
    {
        // 0 dB leaves the channel unattenuated; only index 0 is unmuted, by SingleArea.
        m_Mixer.SetFloat(Audio.Type.Music + GroupNames[index], 0);
    }

    private void MuteAllChannels()
    {
        MuteChannel(0);
        MuteChannel(1);
        MuteChannel(2);
    }

    /// <summary>
    /// Loads one track per mixer group in order, so names.Length must not exceed m_Groups.Count.
    /// When area equals m_CurrentArea nothing is reloaded and only the callback runs.
    /// </summary>
    private void LoadArea(string area, Action callback, params string[] names)
    {
        Assets.StopLoadingByHost(this);
        if (m_CurrentArea != area)
        {
            // Captured before the new clips are added, so the completion step deletes only the
            // previous tracks and not the ones just loaded.
            var oldMusic = GetCurrentMusic();
            m_CurrentArea = area;
            // The task is created with names.Length and each LoadMusic completion below calls its
            // Increment; the action passed here deletes the old tracks, mutes all channels and
            // plays every new track looping.
            var m_Task = new Task(names.Length, ()=> {
                DeleteCurrentMusic(oldMusic);
                MuteAllChannels();
                for (int count = 0; count < names.Length; count++)
                {
                    var m_Sound = Audio.Instance.GetAudioSound(Audio.Type.Music, names[count]);
                    if (m_Sound != null)
                    {
                        m_Sound.Play(true);
                    }
                }
                callback.AttemptInvoke();
            });

            for (int count = 0; count < names.Length; count++)
            {
                LoadMusic(area, names[count], m_Groups[count], m_Task.Increment);
            }
        }
        else
        {
            callback.AttemptInvoke();
        }
    }

    /// <summary>
    /// Plays one track on the first mixer group in place of whatever music is loaded, and clears
    /// m_CurrentArea so a later LoadArea never treats its area as already loaded.
    /// </summary>
    private void SingleArea(string area, string fileName, Action callback, bool loop = true)
    {
        Assets.StopLoadingByHost(this);
        m_CurrentArea = string.Empty;
        var current = GetCurrentMusic();
        // Only the loaded name is lower-cased, so a match needs fileName in lower case, as every
        // caller here passes it. On a match nothing reloads: going from FighterProfileHud to
        // SkillHud keeps myfighterlayer_001 playing.
        var already = current.Find(f => f.ToLower() == fileName);
        if (already != null)
        {
            callback.AttemptInvoke();
            return;
        }
        // The old music is deleted only after the new clip has loaded, so the previous track keeps
        // playing during the load.
        LoadMusic(area, fileName, m_Groups[0], ()=>{
            DeleteCurrentMusic(current);
            MuteAllChannels();
            var music = Audio.Instance.GetAudioSound(Audio.Type.Music, fileName);
            if (music != null)
            {
                music.Play(loop);
            }
            UnmuteChannel(0);
            callback.AttemptInvoke();
        });
    }

    /// <summary>
    /// Returns a snapshot of every loaded Music sound's name; callers keep it to delete exactly
    /// those sounds later.
    /// </summary>
    private List<string> GetCurrentMusic()
    {
        var oldMusic = new List<string>();
        var existing = Audio.Instance.GetAllSounds(Audio.Type.Music);
        existing.ForEach(s=> { oldMusic.Add(s.name); });
        return oldMusic;
    }

    private void DeleteCurrentMusic(List<string> names)
    {
        names.ForEach(om=> { Audio.Instance.DeleteSound(Audio.Type.Music, om); });
    }

    private void LoadMusic(string area, string musicName, AudioMixerGroup group, Action callback)
    {
        // A music volume of exactly -80 counts as muted: nothing is loaded, but the callback still
        // runs so a waiting task or SingleArea completion still proceeds.
        if (Audio.Instance.GetVolume(Audio.Type.Music) != -80f)
        {
            // For area combat and name fightintro_001_short this loads
            // audio/music/combat/fightintro_001_short.wav under the identifier audio/music/combat.
            var identifier = $"audio/music/{area}";
            Assets.LoadAsset(this, identifier, identifier + $"/{musicName}.wav", (AudioClip arg) =>
            {
                if (arg != null)
                {
                    Audio.Instance.AddSound(Audio.Type.Music, arg, group);
                }
                else
                {
                    Debug.LogError("Music was Null : " + identifier + $"/{musicName}.wav");
                }
                // Invoked whether or not the clip loaded, so a missing file does not hold up the
                // completion step of LoadArea or SingleArea.
                callback.AttemptInvoke();
            }, true);
        }
        else
        {
            callback.AttemptInvoke();
        }
    }

    //===========================================================================
    //                             Public

    public void ToScreen(string screen, Action callback)
    {
        // Gym, CombatOverview, DisciplineSelect and SessionSelect screens hand the callback to
        // their own methods and return. A screen with no match leaves path and song empty, so the
        // current music stays as it is and the callback runs at once.
        var path = string.Empty;
        var song = string.Empty;

        if (screen == typeof(GymHud).Name) { Gym(callback); return; }

        if (screen == typeof(TitleHud).Name) { path = LoadingPath; song = "titlescreen_001"; }
        else if (screen == typeof(CombatSelectHud).Name) { path = LeaguePath; song = "fight_001"; }
        else if (screen == typeof(StoryHud).Name) { path = LeaguePath; song = "fight_001"; }
        else if (screen == typeof(CombatOverviewHud).Name) { FightIntro(callback); return; }
        else if (screen == typeof(FighterProfileHud).Name) { path = MiscPath; song = "myfighterlayer_001"; }
        else if (screen == typeof(SkillHud).Name) { path = MiscPath; song = "myfighterlayer_001"; }
        else if (screen == typeof(DisciplineSelectHud).Name ||
                    screen == typeof(SessionSelectHud).Name) { TrainingSelect(callback); return; }
        else if (screen == typeof(FighterManagementHud).Name) { path = MiscPath; song = "switchfighter_001"; }
        else if (screen == typeof(LeaderboardHud).Name) { path = LeaderboardPath; song = "myfriends_001"; }
        else if (screen == typeof(CombatStatsHud).Name ||
                    screen == typeof(RewardsHud).Name) { path = CombatPath; song = "choosereward_001"; }
        else if (screen == typeof(ShopHud).Name || screen == typeof(FighterCreationHud).Name) { path = StorePath; song = "store_createfighter"; }
        else if (screen == typeof(MinigameHud).Name) { path = TrainingPath; song = "minigame_001"; }

        if (path != string.Empty && song != string.Empty)
        {
            SingleArea(path, song, callback);
        }
        else
        {
            callback.AttemptInvoke();
        }
    }

    /// <summary>
    /// Deletes every music sound at once, with no fade, and resets the area so the next LoadArea
    /// reloads.
    /// </summary>
    public void CleanUp()
    {
        Audio.Instance.DeleteAllSounds(Audio.Type.Music);
        m_CurrentArea = string.Empty;
    }

    /// <summary>
    /// Same folder and track that ToScreen uses for FighterCreationHud, so if that track is already
    /// loaded nothing restarts.
    /// </summary>
    public void FighterCreationHud()
    {
        SingleArea(StorePath, "store_createfighter", null);
    }

    /// <summary>
    /// The team and discipline steps of fighter creation play the training select music.
    /// </summary>
    public void FighterCreationHudOther()
    {
        TrainingSelect();
    }

    public void Quests()
    {
        SingleArea(MiscPath, "quests_001", null);
    }

    public void Loading()
    {
        SingleArea(LoadingPath, "loading_001", null);
    }

    public void Credits()
    {
        SingleArea(MiscPath, "credits_001", null);
    }

    public void Sponsor()
    {
        SingleArea(MiscPath, "sponsor_001", null);
    }

    public void TrainingSelect(Action callback = null)
    {
        SingleArea(TrainingPath, "training_001", callback);
    }

    public void SessionOverview()
    {
        SingleArea(TrainingPath, "training_002", null);
    }

    public void Sparring()
    {
        SingleArea(TrainingPath, "sparring_001", null);
    }

    public void FightIntro(Action callback = null)
    {
        SingleArea(CombatPath, "fightintro_001_short", callback);
    }

    public void IBR()
    {
        SingleArea(CombatPath, "betweenrounds_001_short", null);
    }

    public void FightCelebration()
    {
        // The only music here started with loop set to false.
        SingleArea(CombatPath, "postfightcelebration_001_short", null, false);
    }

    public void Gym(Action callback = null)
    {
        SingleArea(MiscPath, "gym_001_short", callback);
    }

    public void MessageCentre()
    {
        SingleArea(MiscPath, "messagecentre_001_short", null);
    }

    public void GymTour()
    {
        SingleArea(MiscPath, "introfromcharacter_001", null);
    }
}
