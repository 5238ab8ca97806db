/*
 * Plays short sound effects for combat impacts, minigames and UI. Each effect is a clip loaded by
 * folder and name and handed to the shared Audio singleton as an SFX on the mixer's Main group.
 * Most public methods reduce to one GetClip call with a fixed or randomly suffixed name. Impact
 * derives the name from the winning skill's category, its secondary attribute and the reduction
 * value. Matching Stop methods remove playing effects from Audio under the same name used to load
 * them, and Awake must set m_Group first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using LanbeTia.Unity.Mmaf;

public class SFXManager : PrefabSingleton<SFXManager>
{
    private const string CombatFolder = "combat";
    private const string ImpactFolder = "impacts";
    private const string TransitionFolder = "transitions";
    private const string MinigameFolder = "minigames";
    private const string UiFolder = "ui";

    //Minigame sparring
    private const string MinigameCountdownPath = "321start";
    private const string TenSecPath = "10secleft";
    /// <summary>
    /// Stub read by GetPaths, which builds candidate clip names from its parts.
    /// </summary>
    private static Tuple<string, int> PunchBagPath = Tuple.Create("PunchBag_0", 3);
    private const string CorrectBigPath = "correct_big";
    private const string CorrectSmallPath = "correct_small";
    private const string CorrectPatternPath = "correct_pattern"; 
    private const string IncorrectBigPath = "incorrect_big";
    private const string IncorrectSmallPath = "incorrect_small";
    private const string BarStartPath = "barstart";
    private const string MinigameInteractPath = "interact";
    private const string TapFillPath = "tapfill2";
    private const string CircleTimerPath = "circletimer";
    private const string KoHeartbeatPath = "heartbeat_001";

    /// <summary>
    /// Mixer group that every effect started by GetClip is routed to.
    /// </summary>
    private const string GroupName = "Main";
    private AudioClip m_LastImpact;

    [SerializeField] private AudioMixer m_Mixer;
    private AudioMixerGroup m_Group;

    //===========================================================================
    //                             Private

    private void Awake()
    {
        if (m_Mixer != null)
        {
            // Takes the first match for Main; if that is null the error is logged and m_Group
            // stays unset.
            var group = m_Mixer.FindMatchingGroups(GroupName)[0];
            if (group != null)
            {
                m_Group = group;
            }
            else
            {
                Debug.LogError("Group was NULL in SFXMan");
            }
        }
        else
        {
            Debug.LogError("Mixer was NULL in SFXMan");
        }
    }

    public void CleanUp()
    {
        Audio.Instance.DeleteAllSounds(Audio.Type.SFX);
    }

    /// <summary>
    /// Loads one UI button clip ahead of use without playing it, then reports completion through
    /// the callback.
    /// </summary>
    public void PreloadClip(ButtonSfx sfx, Action callback)
    {
        var path = string.Empty;
        switch (sfx)
        {
            case ButtonSfx.Primary:
                path = "primaryselect_001";
                break;
            case ButtonSfx.Secondary:
                path = "secondaryselect_001";
                break;
            case ButtonSfx.Fight:
                path = "fightbutton_001";
                break;
        }
        var identifier = $"audio/sfx/{UiFolder}";
        Assets.LoadAsset(this, identifier, identifier + $"/{path}.wav", (AudioClip arg) =>
        {
            // The loaded clip is not used here; only completion is reported.
            callback.Invoke();
        }, true);
    }

    /// <summary>
    /// Loads folder/path.wav under audio/sfx and plays it when it arrives, looping if asked.
    /// Nothing loads when the SFX volume is exactly -80, and no completion callback is returned, so
    /// callers cannot tell whether it started. A missing clip is only logged.
    /// </summary>
    private void GetClip(string folder, string path, bool loop = false)
    {
        if (Audio.Instance.GetVolume(Audio.Type.SFX) != -80f)
        {
            var identifier = "audio/sfx/" + folder;
            Assets.LoadAsset(this, identifier, identifier + $"/{path}.wav", (AudioClip arg) =>
            {
                if (arg != null)
                {
                    Audio.Instance.SFX(arg, loop, m_Group);
                }
                else
                {
                    Debug.Log("No Sfx for " + identifier + $"/{path}.wav");
                }
            }, true);
        }
    }

    /// <summary>
    /// Adds one name per loop pass, stub.B passes in all, each being stub.A followed by count + 1
    /// passed through ToString(2); names already in clips are not added twice. The list passed in
    /// is changed and returned.
    /// </summary>
    private List<string> GetPaths(List<string> clips, Tuple<string, int> stub)
    {
        for (int count = 0; count < stub.B; count++)
        {
            var newPath = stub.A + (count + 1).ToString(2);

            if (!clips.Contains(newPath)) clips.Add(newPath);
        }
        return clips;
    }

    private string GetPath(Tuple<string, int> stub)
    {
        // Picks one generated name at random, so each PunchBag call can load a different clip.
        return GetPaths(new List<string>(), stub).GetRandom();
    }

    //===========================================================================
    //                             Public

    public void Clacker() { if (!TrainingInfo.Instance.IsSparring) GetClip(CombatFolder, "clacker_001"); }

    /// <summary>
    /// Sparring gets no round-end horn, and the horn also needs withHorn true; otherwise the call
    /// is silent.
    /// </summary>
    public void EndRound(bool withHorn = false) { if (!TrainingInfo.Instance.IsSparring && withHorn) GetClip(CombatFolder, "horn_001"); }

    public void WolfWhistle(float delay) { }

    /// <summary>
    /// Categories other than Offence and Defence produce no sound.
    /// </summary>
    public void Impact(Skill winner, int reduction)
    {
        switch (winner.Move.Category)
        {
            case Category.Offence: Offense(winner, reduction); break;
            case Category.Defence: Defense(winner, reduction); break;
        }
    }

    /// <summary>
    /// Submission always uses a big grapple clip, Sweep plays a transition sound, and attributes
    /// not listed, or no secondary at all, fall back to Strike on the reduction.
    /// </summary>
    private void Offense(Skill winner, int reduction)
    {
        //DAMAGE BASED
        if (winner.HasSecondary())
        {
            switch (winner.Secondary.Attribute)
            {
                case SecondaryType.Submission: GetClip(ImpactFolder, "grapple_big_00" + Utilities.GetRandom(1, 3)); break;
                case SecondaryType.Takedown:
                case SecondaryType.Standup:
                    var takedown = "takedown_medium_00" + Utilities.GetRandom(1, 4);
                    // The test is above 5: reduction 6 picks a takedown_big clip, reduction 5 a
                    // takedown_medium one.
                    if (reduction > 5)
                    {
                        takedown = "takedown_big_00" + Utilities.GetRandom(1, 3);
                    }
                    GetClip(ImpactFolder, takedown);
                    break;
                case SecondaryType.Sweep: Transition(); break;
                case SecondaryType.Knockout:
                        // Knockout plays a KO hit only when the secondary is active; otherwise it
                        // is treated as a plain strike.
                        if (winner.HasActiveSecondary())
                        {
                            GetClip(ImpactFolder, "hit_ko_00" + Utilities.GetRandom(1, 4));
                        }
                        else
                        {
                            Strike(reduction);
                        }
                    break;
                default: Strike(reduction); break;
            }
        }
        else
        {
            Strike(reduction);
        }
    }

    /// <summary>
    /// Bands: below 3 small, 3 to 5 medium, 6 and 7 big, 8 or more KO. For example reduction 7
    /// fails the first two tests and picks hit_big; a negative reduction falls in the small band.
    /// </summary>
    private void Strike(int reduction)
    {
        if (reduction < 3)
        {
            GetClip(ImpactFolder, "hit_small_00" + Utilities.GetRandom(1, 4));
        }
        else if (reduction >= 3 && reduction < 6)
        {
            GetClip(ImpactFolder, "hit_medium_00" + Utilities.GetRandom(1, 4));
        }
        else if (reduction >= 6 && reduction < 8)
        {
            GetClip(ImpactFolder, "hit_big_00" + Utilities.GetRandom(1, 3));
        }
        else
        {
            GetClip(ImpactFolder, "hit_ko_00" + Utilities.GetRandom(1, 4));
        }
    }

    /// <summary>
    /// Only an active Evade secondary plays a miss sound; every other case, active or not, plays a
    /// block clip.
    /// </summary>
    private void Defense(Skill winner, int reduction)
    {
        //No Secondary, Block
        if (winner.HasActiveSecondary())
        {
            switch(winner.Secondary.Attribute)
            {
                case SecondaryType.Evade: GetClip(ImpactFolder, "swingmiss_00" + Utilities.GetRandom(1, 3)); break;
                default: GetClip(ImpactFolder, "block_00" + Utilities.GetRandom(1, 5)); break;
            }
        }
        else
        {
            GetClip(ImpactFolder, "block_00" + Utilities.GetRandom(1, 5));
        }
    }

    /// <summary>
    /// Also used by Offense for sweeps.
    /// </summary>
    public void Transition() { GetClip(TransitionFolder, "transition_single_00" + Utilities.GetRandom(1, 3)); }

    public void MinigameCountdown() { GetClip(MinigameFolder, MinigameCountdownPath); }
    /// <summary>
    /// Stop methods delete the SFX sound under the same name passed to GetClip, so the two names
    /// must stay identical.
    /// </summary>
    public void StopMinigameCountdown() { Audio.Instance.DeleteSound(Audio.Type.SFX, MinigameCountdownPath); }

    public void TenSecLeft() { GetClip(MinigameFolder, TenSecPath); }
    public void StopTenSecLeft() { Audio.Instance.DeleteSound(Audio.Type.SFX, TenSecPath); } 

    public void PunchBag() { GetClip(MinigameFolder, GetPath(PunchBagPath)); }

    public void CorrectBig() { GetClip(MinigameFolder, CorrectBigPath); }

    public void CorrectSmall() { GetClip(MinigameFolder, CorrectSmallPath); }

    public void CorrectPattern() { GetClip(MinigameFolder, CorrectPatternPath); }

    public void IncorrectBig() { GetClip(MinigameFolder, IncorrectBigPath); }

    public void IncorrectSmall() { GetClip(MinigameFolder, IncorrectSmallPath); }

    public void BarStart() { GetClip(MinigameFolder, BarStartPath); }

    public void MinigameInteract() { GetClip(MinigameFolder, MinigameInteractPath); }

    public void TapFill() { GetClip(MinigameFolder, TapFillPath); }

    public void CircleTimer() { GetClip(MinigameFolder, CircleTimerPath); }

    public void StopCircleTimer() { Audio.Instance.DeleteSound(Audio.Type.SFX, CircleTimerPath); } 

    public void Lock() { GetClip(CombatFolder, "lock05"); }

    /// <summary>
    /// Looped, so it keeps sounding until StopKoHeartbeat deletes it.
    /// </summary>
    public void KoHeartbeat() { GetClip(CombatFolder, KoHeartbeatPath, true); }

    public void StopKoHeartbeat() { Audio.Instance.DeleteSound(Audio.Type.SFX, KoHeartbeatPath); }

    /// <summary>
    /// Stays false from the first TimerBeep until StopTimerBeep, so repeated calls request at most
    /// one looping countdown clip, even if IsPlaying does not yet report it.
    /// </summary>
    private bool m_AllowBeep = true;
    public void TimerBeep()
    {
        if (m_AllowBeep && !Audio.Instance.IsPlaying(Audio.Type.SFX, "lockcountdown_5sec_001"))
        {
            m_AllowBeep = false;
            GetClip(CombatFolder, "lockcountdown_5sec_001", true);
        }
    }

    public void StopTimerBeep()
    {
        // Re-enabled before the delete, so the next TimerBeep call can start the countdown again.
        m_AllowBeep = true;
        Audio.Instance.DeleteSound(Audio.Type.SFX, "lockcountdown_5sec_001");
    }

    public void PlayButtonSfx(ButtonSfx type)
    {
        // Primary and Secondary share the same clip below.
        if (type == ButtonSfx.None) return;
        switch(type)
        {
            case ButtonSfx.Primary:
            case ButtonSfx.Secondary:
                GetClip(UiFolder, "cta_purchase");
                break;
            case ButtonSfx.Fight:
                GetClip(UiFolder, "cta_train_fight");
                break;
        }
    }

    public void PlayUISfx(UISfx type)
    {
        if (type == UISfx.None) return;
        switch (type)
        {
            case UISfx.Xp:
                // Existing xp_bar and xp_end sounds are removed first, so a new Xp or XpEnd sound
                // does not overlap the previous one.
                StopXpCounter();
                GetClip(UiFolder, "xp_bar");
                break;
            case UISfx.XpEnd: 
                StopXpCounter();
                GetClip(UiFolder, "xp_end");
                break;
            case UISfx.Level:
                GetClip(UiFolder, "level_up");
                break;
            case UISfx.Ticker:
                // The ticker loops, so any running ticker is removed before a new one starts.
                StopTicker();
                GetClip(UiFolder, "ticker", true);
                break;
            case UISfx.Swoosh:
                // A swoosh is requested only when none is registered with Audio, so rapid calls do
                // not stack swooshes.
                if (Audio.Instance.GetAudioSound(Audio.Type.SFX, "swoosh_short") == null)
                {
                    GetClip(UiFolder, "swoosh_short");
                }
                break;
        }
    }

    public void StopTicker()
    {
        Audio.Instance.DeleteAllSounds(Audio.Type.SFX, "ticker");
    }

    public void StopCounter()
    {
        Audio.Instance.DeleteAllSounds(Audio.Type.SFX, "counter");
    }

    public void StopXpCounter()
    {
        Audio.Instance.DeleteSound(Audio.Type.SFX, "xp_bar");
        Audio.Instance.DeleteSound(Audio.Type.SFX, "xp_end");
    }
}
