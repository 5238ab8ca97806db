/*
 * Plays announcer and commentator voice clips loaded by name from asset bundles under audio/voice.
 * Public methods pick clip names, often at random, and pass them to GetClip. GetClip loads the
 * .wav through Assets with this component as host and hands it to Play. Play sends the clip to the
 * Audio voice channel on the mixer group resolved in Awake and, when a callback is given, runs it
 * after the clip's length. Sequences such as the cage intro, corner introductions and match-over
 * announcements nest GetClip calls, so each clip starts only after the previous one ends or is
 * skipped. The tags nav and disc let later calls delete an earlier navigation or discipline clip.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

#endregion

namespace LanbeTia.Unity.Mmaf
{
    public class VoiceManager : PrefabSingleton<VoiceManager>
    {
        #region Fields and Procerties

        /// <summary>
        /// Bundle paths. A clip name is appended to one of these as a sub-path.
        /// </summary>
        private const string BaseBundlePath = "audio/voice/";
        private const string IntroPath = "audio/voice/intro";
        private const string NicknamePath = "audio/voice/nicknames";
        private const string IBRPath = "audio/voice/ibr";
        private const string OutroPath = "audio/voice/outro";
        private const string TutorialPath = "audio/voice/tutorial";
        private const string NavPath = "audio/voice/nav";

        /// <summary>
        /// Mixer group looked up in Awake. The group found is passed with every clip Play sends.
        /// </summary>
        private const string GroupName = "Main";
        [SerializeField] private AudioMixer m_Mixer;
        private AudioMixerGroup m_Group;

        #endregion

        #region Initialise

        /**
		/summary> 
 		/// Setup on awake by creating AudioMixer group to control sound
 		/// </summary>
 		/// 
 		**/
        private void Awake()
        {
            // Only the first matching group is used. A missing mixer or group is logged and leaves
            // m_Group unset.
            if (m_Mixer != null)
            {
                var group = m_Mixer.FindMatchingGroups(GroupName)[0];

                if (group != null)
                {
                    m_Group = group;
                }
                else Debug.LogError("Group was NULL in VoiceMan");
            }
            else Debug.LogError("Mixer was NULL in VoiceMan");
        }

        /**
		/summary> 
 		/// Cleanup on close methods
 		/// </summary>
 		/// 
 		**/
        public void CleanUp()
        {
            // Stops voice sounds in Audio, then deletes them.
            PrefabSingleton<Audio>.Instance.StopAllSounds(Audio.Type.Voice);
            PrefabSingleton<Audio>.Instance.DeleteAllSounds(Audio.Type.Voice);
        }

        /**
		/summary> 
 		/// General call to locate and load mmaf bundles
 		/// </summary>
 		/// <param name="path">path of the clips within the bundle</param>
 		/// <param name="bundle">path of the bundle</param>
 		/// <param name="callback">callback to invoke once loaded</param>
 		/// 
 		**/
        private void GetClip(string path, string bundle, Action callback = null, string clipName = "")
        {
            // When Audio reports a voice volume of exactly -80, nothing is loaded and the callback
            // runs at once, so a chained sequence still moves on.
            if (PrefabSingleton<Audio>.Instance.GetVolume(Audio.Type.Voice) != -80f)
            {
                var assetBundle = bundle;

                // The asset name is the bundle path, a slash and the clip path, plus .wav:
                // greattobebackintro_001 with IntroPath loads
                // audio/voice/intro/greattobebackintro_001.wav from bundle audio/voice/intro. An
                // empty path, as Nickname passes, uses the bundle path alone plus .wav.
                if (path != string.Empty)
                {
                    assetBundle += "/" + path;
                }

                // Passing this as host lets Stop cancel loads started here.
                Assets.LoadAsset<AudioClip>(this, bundle, assetBundle + ".wav",
                    delegate(AudioClip arg)
                    {
                        if (arg != null)
                        {
                            Play(arg, clipName, callback);
                        }
                        else
                        {
                            // A missing clip is logged and the callback still runs, so one absent
                            // file does not stall a sequence.
                            Debug.LogError("File : " + bundle + "/" + path + ".wav - not found");
                            callback.AttemptInvoke();
                        }
                    }, true);
            }
            else
            {
                callback.AttemptInvoke();
            }
        }

        /**
		/summary> 
 		/// Playing a clip on voice channel
 		/// </summary>
 		/// <param name="clip">AudioClip Object to play</param>
 		/// <param name="callback">callback to invoke once played</param>
 		/// 
 		**/
        private void Play(AudioClip clip, string clipName, Action callback = null)
        {
            // clipName goes to Audio.Voice; ToScreen and StopDiscipline pass the same names nav
            // and disc to DeleteSound.
            PrefabSingleton<Audio>.Instance.Voice(clip, m_Group, clipName);

            if (callback != null)
            {
                // The callback is timed by WaitFor over the clip's length. With no callback,
                // nothing waits.
                this.WaitFor(clip.length, delegate { callback.AttemptInvoke(); });
            }
        }

        /**
		/summary> 
 		/// Stop all sounds and stop loading any bundled assets
 		/// </summary>
 		/// 
 		**/
        public void Stop()
        {
            // Cancels coroutines on this component and the bundle loads hosted by it.
            StopAllCoroutines();
            Assets.StopLoadingByHost(this);
        }

        #endregion

        #region Cage

        /**
		/summary> 
 		/// Cage Intro clips callback.
 		/// </summary>
 		/// 
 		**/
        public void CageIntro(Action callback)
        {
            // Plays four clips in order: a random pick from each of the first three lists, then a
            // fixed closing clip that swaps to another fixed clip when CombatInfo.SkipBruce is
            // set. callback runs after the fourth.
            var hostOne = new List<string>
            {
                "greattobebackintro_001",
                "wewelcomeyouintro_001",
                "verymuchappreciate_001",
            };

            var hostTwo = new List<string>
            {
                "herewithmycohost_001",
                "herewithmypartner_001"
            };

            var hostThree = new List<string>
            {
                "followusontwitter_001",
            };

            var hostFour = "hereisjoemartinez_001";

            if (Singleton<CombatInfo>.Instance.SkipBruce)
            {
                hostFour = "getthingsunderway_001";
            }

            GetClip(hostOne.GetRandom(), IntroPath, () => GetClip(hostTwo.GetRandom(), IntroPath, () => GetClip(hostThree.GetRandom(), IntroPath, () => GetClip(hostFour, IntroPath, callback))));
        }

        /**
		/summary> 
 		/// cage joe intro call, which prepaires announcer to do intro and callsback
 		/// </summary>
 		/// 
 		**/
        public void JoeIntro(Action callback)
        {
            // The 7-second wait for AmbianceManager.AnnouncerIntro starts at once, alongside the
            // clip rather than after it.
            GetClip("joe_001", IntroPath, () => callback.Invoke());

            //Wait until joe done source intro
            this.WaitFor(7f, PrefabSingleton<AmbianceManager>.Instance.AnnouncerIntro);
        }

        /**
		/summary> 
 		/// Blue corner callback, which announcer blue corner intro 
 		/// </summary>
 		/// 
 		**/
        public void BlueCorner(List<string> styles, string nickname, Action callback)
        {
            // Order is the corner intro, then the style clips, then Nickname and a medium cheer
            // started together. callback is handed to Nickname.
            GetClip("introducingblue_001", IntroPath, () => Style(() =>
            {
                Nickname(callback, nickname);
                PrefabSingleton<AmbianceManager>.Instance.MediumCheer(1, false);
            }, styles));
        }

        public void Style(Action callback, List<string> styles)
        {
            // One style plays one clip. With two or more, only the first two are read, joined by
            // the styles/and clip. Names are lower-cased into paths, so Boxing becomes
            // styles/boxing.
            if (styles.Count == 1)
            {
                GetClip("styles/" + styles[0].ToLower(), IntroPath, callback);
            }
            else
            {
                GetClip("styles/" + styles[0].ToLower(), IntroPath,
                    () => GetClip("styles/and", IntroPath, () => GetClip("styles/" + styles[1].ToLower(), IntroPath, callback)));
            }
        }

        public void Nickname(Action callback, string id)
        {
            // Each nickname is its own bundle, so the full path is the bundle and the clip path is
            // empty. callback runs right after the request, not after the clip ends.
            var path = NicknamePath + "/" + id.ToLower();
            GetClip(string.Empty, path);
            callback.AttemptInvoke();
        }

        public void RedCornerIntro(Action callback)
        {
            GetClip("theiropponent_001", IntroPath, callback);
        }

        /**
		/summary> 
 		/// Red corner callback, which announcer red corner intro 
 		/// </summary>
 		/// 
 		**/
        public void RedCorner(List<string> styles, string nickname, Action callback)
        {
            // Same order as BlueCorner, starting with the red corner clip.
            GetClip("redcorner_001", IntroPath, () => Style(() =>
            {
                Nickname(callback, nickname);
                PrefabSingleton<AmbianceManager>.Instance.MediumCheer(1, false);
            }, styles));
        }

        /**
		/summary> 
 		/// Ring girl callback, which announcer "Thank you girlname"
 		/// </summary>
 		/// 
 		**/
        public void RingGirl(string girlName, Action callback)
        {
            // girlName is inserted as given between thankyou and _001, so its text must match the
            // file name.
            GetClip("thankyou" + girlName + "_001", IntroPath, callback);
        }

        /**
		/summary> 
 		/// Taunt crowd
 		/// </summary>
 		/// 
 		**/
        public void Taunt()
        {
            var clips = new List<string>
            {
                "excited_001",
                "excited_002",
                "excited_003",
                "excited_004",
                "excited_005",
                "excited_006",
                "excited_007",
                "excited_008"
            };

            // Plays one random excited clip only when Utilities.GetRandom(0, 10) returns 3 or
            // more.
            if (Utilities.GetRandom(0, 10) >= 3)
            {
                GetClip(clips.GetRandom(), IntroPath);
            }
        }

        /**
		/summary> 
 		/// commentators commenting on their live match statistics, callsback when done
 		/// </summary>
 		/// 
 		**/
        public void IBR(ResultEffects effect)
        {
            // Commentary starts 3 seconds after the call. The candidates are every Commentator
            // value except None, and each pick is removed so the same one is not chosen twice.
            this.WaitFor(3f, delegate
            {
                var commentators = Utilities.GetValues<Commentator>();
                commentators.Remove(Commentator.None);

                // With no weaknesses, Commentator.TJ always gives the first thoughts clip. 0.2
                // seconds after it ends, a random remaining commentator adds another, for example
                // tj/thoughts_002 then javi/thoughts_005.
                if (effect.GetWeaknessCount() == 0)
                {
                    var commentator = Commentator.TJ;
                    commentators.Remove(Commentator.TJ);

                    var indexes = new Dictionary<Commentator, List<string>>
                    {
                        {Commentator.TJ, new List<string> {"1", "2"}},
                        {Commentator.Javi, new List<string> {"1", "2", "3", "4", "5", "6", "7"}},
                    };

                    var path = "thoughts_00";
                    var index = indexes[commentator].GetRandom();
                    indexes[commentator].Remove(index);

                    GetClip(commentator.ToString().ToLower() + "/" + path + index, IBRPath, delegate
                    {
                        this.WaitFor(0.2f, delegate
                        {
                            commentator = commentators.GetRandom();
                            commentators.Remove(commentator);

                            index = indexes[commentator].GetRandom();
                            indexes[commentator].Remove(index);

                            GetClip(commentator.ToString().ToLower() + "/" + path + index, IBRPath);
                        });
                    });
                }
                else if (effect.GetWeaknessCount() == 1)
                {
                    // With exactly one weakness, a random commentator gets a head, torso or leg
                    // injury clip, checked in that order. Head clip numbers come from
                    // per-commentator lists; torso and leg numbers come from
                    // Utilities.GetRandom(1, 3).
                    var commentator = commentators.GetRandom();
                    commentators.Remove(commentator);

                    if (effect.GetWeaknessCount(BodyPart.Head) > 0)
                    {
                        var indexes = new Dictionary<Commentator, List<string>>
                        {
                            {Commentator.TJ, new List<string> {"1", "2"}},
                            {Commentator.Javi, new List<string> {"1"}},
                        };

                        GetClip(commentator.ToString().ToLower() + "/headinjury_00" + indexes[commentator].GetRandom(), IBRPath);
                    }
                    else if (effect.GetWeaknessCount(BodyPart.Torso) > 0)
                    {
                        GetClip(commentator.ToString().ToLower() + "/bodyinjury_00" + Utilities.GetRandom(1, 3), IBRPath);
                    }
                    else if (effect.GetWeaknessCount(BodyPart.Leg) > 0)
                    {
                        GetClip(commentator.ToString().ToLower() + "/leginjury_00" + Utilities.GetRandom(1, 3), IBRPath);
                    }
                }
                else
                {
                    // Two or more weaknesses use a general injury clip numbered from the
                    // commentator's own list.
                    var commentator = commentators.GetRandom();
                    commentators.Remove(commentator);

                    var indexes = new Dictionary<Commentator, List<string>>
                    {
                        {Commentator.TJ, new List<string> {"1", "2", "3", "4", "5"}},
                        {Commentator.Javi, new List<string> {"1", "3", "4", "5"}},
                    };

                    GetClip(commentator.ToString().ToLower() + "/injury_00" + indexes[commentator].GetRandom(), IBRPath);
                }
            });
        }

        /**
		/summary> 
 		/// TJ announcing at the end of IBR
 		/// </summary>
 		/// 
 		**/
        public void IBREnd()
        {
            // Closing clip numbered by Utilities.GetRandom(1, 4).
            GetClip(Commentator.TJ.ToString().ToLower() + "/ourpartners_00" + Utilities.GetRandom(1, 4), IBRPath);
        }

        /**
		/summary> 
 		/// Short intro into match scorecards, which follows said scorecard, announcing fighternames, score, winmethod etc
 		/// </summary>
 		/// 
 		**/
        public void MatchOverStart(Match match, Action zoom)
        {
            // Runs after the opening clip: Points for a points win, OtherResults for any other
            // method. zoom is passed on to MatchOverEnd.
            Action callback = delegate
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


            // Tutorial matches skip the commentary cleanup and the opening clip, and wait 2
            // seconds instead.
            if (match.Type != MatchType.Tutorial)
            {
                PrefabSingleton<CommentaryManager>.Instance.CleanUp();

                GetClip("overtojoe_00" + Utilities.GetRandom(1, 4), OutroPath, () => callback.AttemptInvoke());
            }
            else
            {
                this.WaitFor(2f, callback);
            }
        }

        #endregion

        #region Tutorial

        public void TutorialEvent()
        {
            // The clip id comes from the tutorial event at the user's current EventIndex.
            string id = Singleton<Data>.Instance.Tutorial.Events[GameState.User.Tutorial.EventIndex].Id;
            GetClip("tutorial_event_" + id, TutorialPath);
        }

        public void TutorialFlyThrough()
        {
            GetClip("tutorial-flythrough", TutorialPath);
        }

        public void TutorialFighterCreation(int stage)
        {
            // stage is appended after speech0, so stage 3 loads speech03.
            GetClip("speech0" + stage, TutorialPath);
        }

        #endregion

        #region Outro

        /**
		/summary> 
 		/// Points winstate, and followup callback
 		/// </summary>
 		/// 
 		**/
        private void Points(Match match, Action zoom)
        {
            // Six chained clips: the intro, after plus the round count (after3 for three rounds),
            // two scorecard clips, then the fixed clips 30 and 27. MatchOverEnd follows.
            GetClip("andnowladies", OutroPath,
                () => GetClip("after" + match.Rounds.Count, OutroPath,
                    () => GetClip("judgesscorecards", OutroPath,
                        () => GetClip("allthreejudges", OutroPath,
                            () => GetClip("30", OutroPath,
                                () => GetClip("27", OutroPath, () => MatchOverEnd(match, zoom)))))));
        }

        /**
		/summary> 
 		/// Other winstate, and followup announcement + callback
 		/// </summary>
 		/// 
 		**/
        private void OtherResults(Match match, Action zoom)
        {
            // The division by 60 treats WinTime as seconds. Whole minutes are clamped to 0..5, so
            // 137 seconds gives 2 and min_002, while 400 seconds gives 5.
            var mins = (int) Mathf.Clamp(match.WinTime/60f, 0f, 5f);
            var minPath = "min_00" + mins;

            GetClip("officialtime", OutroPath, delegate
            {
                // A finish under one minute skips the minutes clip and goes straight to the
                // seconds.
                if (mins > 0)
                {
                    GetClip(minPath, OutroPath, delegate { OtherResultsContinued(match, mins, zoom); });
                }
                else
                {
                    OtherResultsContinued(match, mins, zoom);
                }
            });
        }

        /**
		/summary> 
 		/// Continued result method cutting remaining time into the last min of the match
 		/// </summary>
 		/// 
 		**/
        private void OtherResultsContinued(Match match, int mins, Action zoom)
        {
            // Takes the seconds left after the announced minutes and rounds them down to a
            // multiple of five, then passes the result to MathsExtensions.Clamp with bounds 5 and
            // 55. Example: 137 seconds with 2 minutes leaves 17, rem 3, so 15sec_001; with minutes
            // capped at 5, 400 seconds leaves 100.
            var seconds = (int) (match.WinTime - mins*60);
            var rem = (int) (seconds/5.0f);
            var secN = MathsExtensions.Clamp(rem*5, 5, 55);
            var secPath = secN + "sec_001";

            GetClip(secPath, OutroPath,
                delegate { GetClip("ofround" + match.Rounds.Count, OutroPath, delegate { MatchOverEnd(match, zoom); }); });
        }

        /**
		/summary> 
 		/// Match over end, winner announcmeent etc + callback
 		/// </summary>
 		/// 
 		**/
        private void MatchOverEnd(Match match, Action zoom)
        {
            // The win type defaults to the unanimous decision clip; Submission, KO and TKO each
            // pick their own.
            GetClip("yourwinnerby", OutroPath, delegate
            {
                var winType = "unanimousdecision_001";
                switch (match.Result.WinMethod)
                {
                    case WinType.Submission:
                        winType = "tapoutsubmission_001";
                        break;

                    case WinType.KO:
                        winType = "knockout_001";
                        break;

                    case WinType.TKO:
                        winType = "tko_001";
                        break;
                }

                GetClip(winType, OutroPath,
                    delegate
                    {
                        // zoom runs once the win type clip ends, together with a large cheer and
                        // the winner's nickname.
                        zoom.AttemptInvoke();
                        var id = match.Result.Winner.Profile.Nickname.CurrentId;
                        // A null or empty nickname id falls back to a fixed id, so a nickname clip
                        // is still requested.
                        if (id == null || id == string.Empty) id = "nn543";
                        PrefabSingleton<AmbianceManager>.Instance.LargeCheer(0, false);
                        Nickname(delegate { }, id);
                    });
            });
        }

        #endregion

        #region Nav

        public void ToScreen(string screen)
        {
            // Any earlier clip tagged nav is removed first, even when nothing new plays.
            PrefabSingleton<Audio>.Instance.DeleteSound(Audio.Type.Voice, "nav");

            // Only screens the user has not yet seen get a clip, and only the three screen types
            // below have one. Screens are matched by type Name.
            var seen = GameState.User.FirstTime.GetScreenState(screen);
            if (!seen)
            {
                var clipName = string.Empty;
                if (screen == typeof (DeckHud).Name)
                {
                    clipName = "moves";
                }
                else if (screen == typeof (FighterCreationHud).Name)
                {
                    clipName = "create_fighter";
                }
                else if (screen == typeof (MessageDialog).Name)
                {
                    clipName = "messages";
                }

                if (clipName != string.Empty)
                {
                    GetClip(clipName, NavPath, null, "nav");
                }
            }
        }

        public void DisciplineSelected(Discipline disc)
        {
            // The previous disc clip is removed first. Disciplines without a case play nothing.
            StopDiscipline();
            switch (disc)
            {
                case Discipline.Boxing:
                    GetClip("boxing", NavPath, null, "disc");
                    break;

                case Discipline.Kickboxing:
                    GetClip("kickboxing", NavPath, null, "disc");
                    break;

                case Discipline.MuayThai:
                    GetClip("muay_thai", NavPath, null, "disc");
                    break;

                case Discipline.Wrestling:
                    GetClip("wrestling", NavPath, null, "disc");
                    break;

                case Discipline.JuJitsu:
                    GetClip("bjj", NavPath, null, "disc");
                    break;
            }
        }

        public void StopDiscipline()
        {
            PrefabSingleton<Audio>.Instance.DeleteSound(Audio.Type.Voice, "disc");
        }

        #endregion
    }
}
