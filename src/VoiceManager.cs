/*
 * Plays commentator voice lines for fight intros, between-round remarks, results, tutorial events
 * and menu navigation. Every line goes through GetClip, which builds "bundle/path.wav" and loads
 * it through Assets with this object as host. On success it hands the clip to the Audio singleton
 * on the mixer group found in Awake. A callback fires only after the clip's length has passed, so
 * sequences are made by nesting one GetClip inside the previous one's callback. Lines tagged "nav"
 * or "disc" let later calls delete a playing line before starting another.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Random = UnityEngine.Random;

public class VoiceManager : PrefabSingleton<VoiceManager>
{
    #region PATHS
    private const string BaseBundlePath = "audio/voice/";
    private const string IntroPath = "audio/voice/intro";
    private const string NicknamePath = "audio/voice/nicknames";
    private const string IBRPath = "audio/voice/ibr";
    private const string OutroPath = "audio/voice/outro";
    private const string TutorialPath = "audio/voice/tutorial";
    private const string NavPath = "audio/voice/nav";
    #endregion

    #region STORAGE
    /// <summary>
    /// Name passed to FindMatchingGroups to find the group that every voice clip plays through.
    /// </summary>
    private const string GroupName = "Main";
    #endregion

    [SerializeField] private UnityEngine.Audio.AudioMixer m_Mixer;
    private UnityEngine.Audio.AudioMixerGroup m_Group;

    /// <summary>
    /// Takes the first group matching GroupName. When no mixer is assigned, m_Group stays null and
    /// that null is passed to every Voice call.
    /// </summary>
    private void Awake()
    {
        if(m_Mixer != null)
        {
            UnityEngine.Audio.AudioMixerGroup group = m_Mixer.FindMatchingGroups(GroupName)[0];
            if(group != null)
            {
                m_Group = group;
            }
            else
            {
                Debug.LogError("Group was NULL in VoiceMan");
            }
        }
        else
        {
            Debug.LogError("Mixer was NULL in VoiceMan");
        }
    }
    public void CleanUp()
    {
        PrefabSingleton<Audio>.Instance.DeleteAllSounds(Audio.Type.Voice);
    }

    #region QUERY
    /// <summary>
    /// An empty path makes the bundle itself the file name, as Nickname relies on:
    /// "audio/voice/nicknames/x" loads "audio/voice/nicknames/x.wav". Otherwise IntroPath with
    /// "redcorner_001" loads "audio/voice/intro/redcorner_001.wav". clipName tags the sound so
    /// DeleteSound can remove it later.
    /// </summary>
    void GetClip(string path, string bundle, System.Action callback = null, string clipName = "")
    {
        string filePath = bundle;

        if (path != string.Empty)
        {
            filePath = filePath + "/" + path;
        }

        Assets.LoadAsset<AudioClip>(this, bundle, filePath + ".wav", (arg) =>
        {
            if (arg != null)
            {
                Play(arg, clipName, callback);
            }
            else
            {
                Debug.LogError("File : " + bundle + "/" + path + ".wav - not found");
                // Firing the callback even when the file is missing lets a chained sequence carry
                // on past that line.
                callback.AttemptInvoke();
            }
        }, true);
    }
    private void Play(AudioClip clip, string clipName, System.Action callback = null)
    {
        PrefabSingleton<Audio>.Instance.Voice(
        clip, m_Group, clipName);

        if (callback != null)
        {
            // Delaying the callback by the clip's length keeps chained lines from talking over
            // each other. Without a callback, nothing waits.
            this.WaitFor(clip.length, () =>
            {
                callback.AttemptInvoke();
            });
        }
    }

    /// <summary>
    /// Halts this object's coroutines and its pending asset loads.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        Assets.StopLoadingByHost(this);
    }
    #endregion

    #region ENTRANCE
    public void CageIntro(System.Action callback)
    {
        List<string> greetingFiles = new List<string>()
        {             
            "greattobebackintro_001",
            "wewelcomeyouintro_001",
            "verymuchappreciate_001"         
        };

        List<string> coHostIntroFiles = new List<string>()
        {
            "herewithmycohost_001",            
            "herewithmypartner_001"
        };

        List<string> followUs = new List<string>()
        {
            "followusontwitter_001"
        };
        // One random line is played from each list in turn, and callback fires after the last one.
        GetClip(greetingFiles.GetRandom(), IntroPath, () =>
        {
            GetClip(coHostIntroFiles.GetRandom(), IntroPath, () =>
            {
                GetClip(followUs.GetRandom(), IntroPath, callback);
            });
        });
    }
    public void TaleOfTapes(System.Action callback)
    {
        List<string> taleFiles = new List<string>()
        {
            "taleofthetape_001",
            "taleofthetape_002",
        };

        string gettingThingsPart2 = "hereisjoemartinez_001";

        // The second line is chosen by the CombatInfo flag. A half-second pause separates it from
        // the first.
        if (Singleton<CombatInfo>.Instance.SkipBruce)
        {
            gettingThingsPart2 = "getthingsunderway_001";
        }

        GetClip(taleFiles.GetRandom(), IntroPath, () =>
        {
            this.WaitFor(0.5f, () =>
            {
                GetClip(gettingThingsPart2, IntroPath, callback);
            });
        });
    }
    public void JoeIntro(System.Action callback)
    {
        // Unlike most methods here, this calls Invoke directly and then starts the announcer
        // ambiance, both after the clip ends.
        GetClip("joe_001", IntroPath, 
            () => 
            { 
                callback.Invoke(); 
                PrefabSingleton<AmbianceManager>.Instance.AnnouncerIntro(); 
            });
    }
    public void BlueCorner(System.Action callback, List<string> styles, string nickname)
    {
        // Order: corner intro, then the style lines. The nickname line and the cheer then start
        // together, and callback fires after the nickname ends.
        GetClip("introducingblue_001", IntroPath, () =>
       {
           this.Style(() =>
           {
               this.Nickname(callback, nickname);
               PrefabSingleton<AmbianceManager>.Instance.Cheer();
           },
           styles);            
       });
    }
    /// <summary>
    /// One style plays alone. With two or more, the first, an "and" line and the second play in
    /// turn, and any later styles are not voiced. Names are lowercased to match the file names.
    /// </summary>
    public void Style(System.Action callback, List<string> styles)
    {
        if (styles.Count == 1)
        {
            GetClip("styles/" + styles[0].ToLower(), IntroPath, callback);
        }
        else
        {
            GetClip("styles/" + styles[0].ToLower(), IntroPath, () =>
            {
                GetClip("styles/and", IntroPath, () =>
                {
                    GetClip("styles/" + styles[1].ToLower(), IntroPath, callback);
                });
            });          
        }
    }
    public void Nickname(System.Action callback, string id)
    {
        // The nickname id becomes its own bundle path, with an empty clip path, so the file is
        // "<id>.wav" under NicknamePath.
        string nickPath = NicknamePath + "/" + id.ToLower();
        GetClip(string.Empty, nickPath, callback);                       
    }
    public void RedCornerIntro(System.Action callback)
    {
        GetClip("theiropponent_001", IntroPath, callback);
    }
    public void RedCorner(System.Action callback, bool isChamp, List<string> styles, string nickname)
    {
        // Same sequence as BlueCorner, with the red corner intro clip.
        GetClip("redcorner_001", IntroPath, () => 
        {
            this.Style(() =>
            {
                this.Nickname(callback, nickname);
                PrefabSingleton<AmbianceManager>.Instance.Cheer();
            }, 
            styles);            
        });
    }
    public void RingGirl(System.Action callback, string girlName)
    {
        // girlName goes into the file name as given, with no lowercasing.
        GetClip("thankyou" + girlName + "_001", IntroPath, callback);
    }

    public void Taunt()
    {
        List<string> taunts = new List<string>()
        {
            "excited_001",
            "excited_002",
            "excited_003",
            "excited_004",
            "excited_005",
            "excited_006",
            "excited_007",
            "excited_008",
        };
        // Plays only when the roll is 3 or more, so some calls stay silent.
        if(Utilities.GetRandom(0, 10) >= 3)
        {
            GetClip(taunts.GetRandom(), IntroPath);
        }
    }
    #endregion

    #region IBR
    public void IBR(ResultEffects effect)
    {
        // After a 3-second delay, the number of weaknesses picks the branch. None gives two
        // "thoughts" lines from two speakers. One gives a single line for a head, torso or leg
        // injury. More than one gives a general injury line.
        this.WaitFor(3f, () =>
        {
            List<Commentator> commentators = Utilities.GetValues<Commentator>();
            commentators.Remove(Commentator.None);

            if(effect.GetWeaknessCount() == 0)
            {
                // The first speaker is fixed and removed from the pool. For example,
                // "tj/thoughts_00" plus "1" gives "tj/thoughts_001".
                Commentator chosenCommentator = Commentator.TJ;
                commentators.Remove(Commentator.TJ);

                Dictionary<Commentator, List<string>> indexes = new Dictionary<Commentator, List<string>>();
                indexes.Add(Commentator.TJ, new List<string>() { "1", "2" });
                indexes.Add(Commentator.Javi, new List<string>() { "1", "2", "3", "4", "5", "6", "7" });

                string path = "thoughts_00";                
                string choice = indexes[chosenCommentator].GetRandom();
                indexes[chosenCommentator].Remove(choice);

                GetClip(chosenCommentator.ToString().ToLower() + "/" + path + choice, IBRPath, () =>
                {
                    this.WaitFor(0.2f, () =>
                    {
                        // The second speaker, 0.2 seconds after the first line ends, is drawn from
                        // the commentators left after None and the first speaker are removed.
                        chosenCommentator = commentators.GetRandom();
                        commentators.Remove(chosenCommentator);

                        choice = indexes[chosenCommentator].GetRandom();
                        indexes[chosenCommentator].Remove(choice);
                        GetClip(chosenCommentator.ToString().ToLower() + "/" + path + choice, IBRPath, null);
                    });
                });
            }
            else if(effect.GetWeaknessCount() == 1)
            {
                Commentator chosenCommentator = commentators.GetRandom();
                commentators.Remove(chosenCommentator);

                // Head takes precedence over torso, and torso over leg. A single weakness on any
                // other part plays nothing.
                if(effect.GetWeaknessCount(BodyPart.Head) > 0)
                {
                    Dictionary<Commentator, List<string>> indexes = new Dictionary<Commentator, List<string>>();
                    indexes.Add(Commentator.TJ, new List<string>() { "1", "2" });
                    indexes.Add(Commentator.Javi, new List<string>() { "1" });

                    GetClip(chosenCommentator.ToString().ToLower() + "/" + "headinjury_00" + indexes[chosenCommentator].GetRandom(), IBRPath, null);
                                                
                }
                else if(effect.GetWeaknessCount(BodyPart.Torso) > 0)
                {
                    // The random number is appended straight onto "bodyinjury_00" to form the file
                    // name.
                    GetClip(chosenCommentator.ToString().ToLower() + "/" + "bodyinjury_00" + Utilities.GetRandom(1, 3), IBRPath, null);
                }
                else if(effect.GetWeaknessCount(BodyPart.Leg) > 0)
                {
                    GetClip(chosenCommentator.ToString().ToLower() + "/" + "leginjury_00" + Utilities.GetRandom(1, 3), IBRPath, null);
                }                            
            }
            else
            {
                Commentator chosenCommentator = commentators.GetRandom();
                commentators.Remove(chosenCommentator);

                Dictionary<Commentator, List<string>> indexes = new Dictionary<Commentator, List<string>>();
                indexes.Add(Commentator.TJ, new List<string>() { "1", "2", "3", "4", "5" });
                // The second list skips "2", so that commentator never plays "injury_002".
                indexes.Add(Commentator.Javi, new List<string>() { "1", "3", "4", "5" });

                GetClip(chosenCommentator.ToString().ToLower() + "/" + "injury_00" + indexes[chosenCommentator].GetRandom(), IBRPath, null);
            }
        });
    }
    public void IBREnd()
    {
        GetClip(Commentator.TJ.ToString().ToLower() + "/" + "ourpartners_00" + Utilities.GetRandom(1, 4), IBRPath);
    }
    #endregion

    #region EXIT
    /// <summary>
    /// Outside tutorials, a random handover line plays first; in a tutorial there is a 2-second
    /// wait instead. Points wins go to Points and every other method to OtherResults. zoom is
    /// passed down to MatchOverEnd.
    /// </summary>
    public void MatchOverStart(Match match, System.Action zoom)
    {
        System.Action callback = () =>
        {
            if (match.Result.WinMethod == WinType.Points)
            {
                Points(match, zoom);
            }
            else
            {
                OtherResults(match, zoom);
            }
        };

       if(match.Type != MatchType.Tutorial)
       {
            GetClip("overtojoe_00" + Utilities.GetRandom(1, 4), OutroPath, () =>
            {
                callback.AttemptInvoke();
            });
        }
        else
        {
            this.WaitFor(2f, callback);
        }
    }
    #endregion

    #region TUTORIAL
    public void TutorialEvent()
    {
        // The clip name comes from the id of the user's current tutorial event.
        string id = Singleton<Data>.Instance.Tutorial.Events[GameState.User.Tutorial.EventIndex].Id;
        GetClip("tutorial_event_" + id, TutorialPath);
    }
    public void TutorialFlyThrough()
    {
        GetClip("tutorial_flythrough", TutorialPath);
    }
    public void TutorialDecision(System.Action callback)
    {
        GetClip("tutorial_decision", TutorialPath, callback);
    }
    #endregion

    #region RESULTS
    /// <summary>
    /// Plays six lines in a fixed order, then MatchOverEnd. The round clip uses the count, for
    /// example "after3", while the "30" and "27" lines are fixed and not computed from the match.
    /// </summary>
    private void Points(Match match, System.Action zoom)
    {
        GetClip("andnowladies", OutroPath, () =>
        {
            GetClip("after" + match.Rounds.Count, OutroPath, () =>
            {
                GetClip("judgesscorecards", OutroPath, () =>
                {
                    GetClip("allthreejudges", OutroPath, () =>
                    {
                        GetClip("30", OutroPath, () =>
                        {
                            GetClip("27", OutroPath, () =>
                            {
                                MatchOverEnd(match, zoom);
                            });
                        });
                    });
                });
            });
        });
    }

    private void OtherResults(Match match, System.Action zoom)
    {
        // WinTime seconds become whole minutes clamped to 0 to 5. Example: 250 s gives 4.17,
        // truncated to 4, so "min_004" plays. Zero minutes skips the minutes line.
        int mins = (int)Mathf.Clamp((float)match.WinTime / 60f, 0, 5f);
        string minPath = "min_00" + mins;
        GetClip("officialtime", OutroPath, () =>
        {
            if (mins > 0)
            {
                GetClip(minPath, OutroPath, () =>
                {
                    OtherResultsContinued(match, mins, zoom);
                });
            }
            else
            {
                OtherResultsContinued(match, mins, zoom);
            }
        });
    }

    private void OtherResultsContinued(Match match, int mins, System.Action zoom)
    {
        // The seconds left over are rounded down to a multiple of 5 and clamped to 5 to 55.
        // Example: 250 s with 4 minutes leaves 10, 10 / 5 = 2, so "10sec_001" plays. 2 s gives 0,
        // which is raised to 5. Times past 5 minutes overflow the remainder and clamp to 55.
        int remainder = (int)(match.WinTime - (mins * 60));
        int remainder2 = (int)(remainder / 5f);
        int sec = MathsExtensions.Clamp((remainder2 * 5), 5, 55);
        string secPath = sec + "sec_001";

        GetClip(secPath, OutroPath, () =>
        {
            GetClip("ofround" + match.Rounds.Count, OutroPath, () =>
            {
                MatchOverEnd(match, zoom);
            });
        });
    }

    /// <summary>
    /// The unanimous decision line is the default for Points and any unlisted method. zoom fires
    /// once the method line ends, and then the winner's nickname plays with an empty callback. A
    /// null or empty nickname falls back to the fixed id "nn543".
    /// </summary>
    private void MatchOverEnd(Match match, System.Action zoom)
    {
        GetClip("yourwinnerby", OutroPath, () =>
        {
            string path = "unanimousdecision_001";
            switch (match.Result.WinMethod)
            {
                case WinType.Submission: path = "tapoutsubmission_001"; break;
                case WinType.KO: path = "knockout_001"; break;
                case WinType.TKO: path = "tko_001"; break;
            }

            GetClip(path, OutroPath, () =>
            {
                zoom.AttemptInvoke();

                string nickname = match.Result.Winner.Profile.Nickname.CurrentId;
                if (nickname == null || nickname == string.Empty)
                {
                    nickname = "nn543";
                }
                Nickname(() =>
                {

                }, nickname);
            });
        });
    }
    #endregion

    #region NAV
    public void ToScreen(string screen)
    {
        // Any nav line still playing is removed first, even when no new one follows.
        PrefabSingleton<Audio>.Instance.DeleteSound(Audio.Type.Voice, "nav");

        bool firstTime = GameState.User.FirstTime.GetScreenState(screen);
        // A line plays only when GetScreenState is false for this screen. Screens other than the
        // four mapped ones stay silent.
        if (!firstTime)
        {
            // Go To Fight
            string path = string.Empty;
            if (screen == typeof(CombatSelectHud).Name)
            {
                path = "fight";
            }
            // Go To Moves
            else if (screen == typeof(SkillHud).Name)
            {
                path = "moves";
            }
            // Go To Fighter Creation
            else if (screen == typeof(FighterCreationHud).Name)
            {
                path = "create_fighter";
            }
            // Go To Message Centre
            else if (screen == "MessageCentre")
            {
                path = "messages";
            }

            if (path != string.Empty)
            {
                // The current tutorial event line is deleted so it does not overlap the nav line.
                string id = Singleton<Data>.Instance.Tutorial.Events[GameState.User.Tutorial.EventIndex].Id;
                PrefabSingleton<Audio>.Instance.DeleteSound(Audio.Type.Voice, "tutorial_event_" + id);

                GetClip(path, NavPath, null, "nav");
            }                                            
        }
    }

    public void DisciplineSelected(Discipline disc)
    {
        // The previous discipline line is always stopped. A discipline outside the five listed
        // then plays nothing.
        StopDiscipline();
        switch (disc)
        {
            case Discipline.Boxing: GetClip("boxing", NavPath, null, "disc"); break;
            case Discipline.Kickboxing: GetClip("kickboxing", NavPath, null, "disc"); break;
            case Discipline.MuayThai: GetClip("muay_thai", NavPath, null, "disc"); break;
            case Discipline.Wrestling: GetClip("wrestling", NavPath, null, "disc"); break;
            case Discipline.JuJitsu: GetClip("bjj", NavPath, null, "disc"); break;
        }
    }

    public void StopDiscipline()
    {
        PrefabSingleton<Audio>.Instance.DeleteSound(Audio.Type.Voice, "disc");
    }
    #endregion
}
