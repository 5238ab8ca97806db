// Training sessions and minigames. A player with a fighter goes from the gym to a
// discipline and a session, spends the session's energy and plays its minigame.
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

namespace Mmaf.Tests
{
    /// <summary>What a player does in the training and tutorial screens, shared by their tests.</summary>
    internal static class Trainee
    {
        /// <summary>Lets the minigame's countdown run out (its clip's "Go" mark starts the game's timer).</summary>
        public static void Begin(MinigameHud hud)
        {
            Assert.True(TestGame.RunUntil(() => hud.GameTimer != null && hud.GameTimer.IsEnabled, 10), "the minigame did not start");
        }

        /// <summary>
        /// A save with one fighter (Boxing and Wrestling unlocked, team tm1) at the tutorial stage
        /// given; complete or not. stars are the fighter's session stars; the user has had every
        /// sponsor already, so no sponsor offer waits in the gym.
        /// </summary>
        public static string Save(int stage, bool complete, string stars = "{}", string fighterState = "")
        {
            return "{\"user\":{\"id\":\"seed-user\",\"username\":\"Seeder\",\"active\":\"f1\","
                 + "\"sponsors\":{\"i\":\"sp2\",\"c\":{\"sp1\":1,\"sp2\":1}},"
                 + "\"tutorial\":{\"persistence\":" + stage + ",\"complete\":" + (complete ? "true" : "false") + "}},"
                 + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"seed-user\",\"loc\":\"loc1\",\"di\":[2,6]" + fighterState + "},"
                 + "\"team\":{\"id\":\"tm1\"},"
                 + "\"training\":{\"ver\":3,\"d\":[{\"d\":2,\"b\":1,\"o\":0},{\"d\":6,\"b\":1,\"o\":1}],\"s\":" + stars + "}}}]}";
        }

        /// <summary>
        /// A fighter's skills key: m1..m10 all learnt at level 3, so 40 cards, a full deck. "b"
        /// marks the save past the skills' migration, which would clear them. It goes among the
        /// fighter's keys: Save(...).Replace("\"team\":", AllSkillsAtMax + ",\"team\":").
        /// </summary>
        public static readonly string AllSkillsAtMax = "\"skill\":{\"b\":5,\"s\":["
            + string.Join(",", Enumerable.Range(1, 10).Select(i => "{\"i\":\"m" + i + "\",\"l\":3}")) + "]}";

        /// <summary>A tap on the button: its listeners run, as the engine's input would run them.</summary>
        public static Interaction Tap(RectButton button)
        {
            var tap = new Interaction(button.Transform, button);
            button.OnTap.End.Invoke(tap);
            return tap;
        }

        /// <summary>A tap on a tile: its button's listeners (a tutorial hand's) and the tile's own handler.</summary>
        public static void Tap(ITile tile)
        {
            var component = (Component)tile;
            RectButton button = component.transform.FindComponent<RectButton>("Button");
            tile.GetType().GetMethod("OnTapEnd").Invoke(tile, new object[] { Tap(button) });
        }

        /// <summary>
        /// Reads and closes the tutorial dialogs as they open, until count have been closed;
        /// answers their ids in order.
        /// </summary>
        public static List<string> ReadTutorialDialogs(int count, double seconds = 20)
        {
            var read = new List<string>();
            TutorialDialog open = null;
            float openedAt = 0;
            TestGame.RunUntil(() =>
            {
                var dialog = Dialogger.IsAlive ? Dialogger.Instance.ActiveDialog as TutorialDialog : null;
                if (dialog != open)
                {
                    open = dialog;
                    openedAt = Time.realtimeSinceStartup;
                }
                else if (dialog != null && Time.realtimeSinceStartup - openedAt > 1f)
                {
                    read.Add(dialog.Data.Id);
                    Tap(dialog.transform.FindComponent<RectButton>("BtnClose"));
                    open = null;
                }
                return read.Count >= count && Dialogger.Instance.ActiveDialog == null;
            }, seconds);
            return read;
        }

        /// <summary>From the title screen to the gym, choosing the save's fighter.</summary>
        public static GymHud ToGym(TitleHud title)
        {
            title.OnBtnStart(null);
            var management = TestGame.Screen<FighterManagementHud>();
            management.GetComponentInChildren<FighterManagementPanel>().OnSelectFighter(null);
            var gym = TestGame.Screen<GymHud>(40);
            TestGame.Wait(2);
            return gym;
        }

        /// <summary>From the gym to the discipline's sessions, reading the tips the screens show on the way.</summary>
        public static SessionSelectHud ToSessions(GymHud gym, string disciplineId, List<string> tips)
        {
            SceneController.Instance.GetEnvironment<GymController>().FindHotspot(typeof(DisciplineSelectHud)).OnBtnMarker(null);
            var disciplines = TestGame.Screen<DisciplineSelectHud>();
            tips.AddRange(ReadTutorialDialogs(1, 4));
            Tap(disciplines.GetComponentInChildren<TrainingDisciplinePanel>().Tiles.Find(t => t.Id == disciplineId));
            var sessions = TestGame.Screen<SessionSelectHud>();
            tips.AddRange(ReadTutorialDialogs(1, 4));
            return sessions;
        }

        /// <summary>
        /// Plays the spawned minigame to its end as a player would, tapping when they would see a
        /// hit: the lit zones (TapToFill), the input button while the slider meets the target
        /// (SwingBar) or the bar lies in the shown zone (GolfBar), a drag of the token of the
        /// target's colour (MatchColours). DotToDot's nodes are met by raycasts from the pointer,
        /// which the stand-in (no pointer, no physics) never makes, so it is left to its timer.
        /// Answers the game.
        /// </summary>
        public static Minigame Play(MinigameHud hud, bool score = true)
        {
            Begin(hud);
            Minigame game = Object.FindObjectsOfType<Minigame>().First(g => g.Pressable);
            Func<string, RectTransform> rect = path => game.transform.FindComponent<RectTransform>(path);
            TestGame.RunUntil(() =>
            {
                if (score && game.Pressable && hud.GameTimer.IsEnabled)
                {
                    if (game is TapToFill)
                    {
                        foreach (TargetZone zone in game.GetComponentsInChildren<TargetZone>())
                        {
                            RectButton button = zone.transform.FindComponent<RectButton>("Button");
                            if (button.gameObject.activeSelf) zone.OnBtnTapped(Tap(button));
                        }
                    }
                    else if (game is SwingBar)
                    {
                        RectTransform slider = rect("Bar/Slider"), target = rect("Bar/Target");
                        float y = slider.anchoredPosition.y, h = slider.sizeDelta.y / 2, t = target.anchoredPosition.y, th = target.sizeDelta.y / 2;
                        if ((y - h > t - th && y - h <= t + th) || (y + h > t - th && y + h <= t + th)) TapInput(hud);
                    }
                    else if (game is GolfBar)
                    {
                        RectTransform shown = rect("RingRoot/Ring/Accuracy").gameObject.activeSelf ? rect("RingRoot/Ring/Accuracy") : rect("RingRoot/Ring/Power");
                        float start = shown.Find("Zone").localEulerAngles.z;
                        float size = (shown.FindComponent<Image>("Zone").fillAmount + shown.FindComponent<Image>("SweetSpot").fillAmount) * 360;
                        float middle = rect("RingRoot/Ring/SliderRoot/Slider").localEulerAngles.z + 5;
                        bool accuracy = shown.name == "Accuracy";
                        if (accuracy ? middle > start - size + 1 && middle < start - 1 : middle > start + 1 && middle < start + size - 1) TapInput(hud);
                    }
                    else if (game is MatchColours)
                    {
                        Color colour = rect("Target").FindComponent<Image>("ImgBg").color;
                        Token token = game.GetComponentsInChildren<Token>().FirstOrDefault(k => k.gameObject.activeSelf && k.Image.color == colour);
                        RectButton drag = token?.transform.FindComponent<RectButton>("BtnDrag");
                        if (drag != null)
                        {
                            var interaction = new Interaction(drag.Transform, drag);
                            drag.OnDrag.Begin.Invoke(interaction);
                            drag.OnDrag.Hold.Invoke(interaction);
                            drag.OnDrag.End.Invoke(interaction);
                        }
                    }
                }
                return !hud.GameTimer.IsEnabled;
            }, 20);
            return game;
        }

        private static void TapInput(MinigameHud hud)
        {
            hud.OnBtnInput(Tap(hud.transform.FindComponent<RectButton>("BtnInput")));
        }

        public static TrainingNodeTile Node(SessionSelectHud sessions, string id)
        {
            return sessions.GetComponentInChildren<TrainingNodePanel>().Tiles.Find(t => t.Id == id);
        }
    }

    public class TrainingTests
    {
        private readonly ITestOutputHelper m_Out;

        public TrainingTests(ITestOutputHelper output)
        {
            m_Out = output;
        }

        /// <summary>The tutorial's sparring session and its reward are behind the player.</summary>
        private const string TutorialDone = "{\"ss1\":1,\"trw1\":0}";

        [Fact]
        public void ATrainingSessionSpendsEnergyAndKeepsTheMinigameScore()
        {
            var tips = new List<string>();
            var sessions = Trainee.ToSessions(Trainee.ToGym(TestGame.Start(save: Trainee.Save(10, true, TutorialDone))), "td1", tips);
            Assert.Equal(new[] { "ss1", "trw1", "ms1", "ms3", "ms4", "ss3" }, sessions.GetComponentInChildren<TrainingNodePanel>().Tiles.Select(t => t.Id));

            Trainee.Tap(Trainee.Node(sessions, "ms1"));
            var overview = TestGame.Screen<SessionOverviewHud>();
            Assert.Equal(10, GameState.Fighter.Energy.Current);
            overview.OnBtnTrain(null);
            Assert.Equal(9, GameState.Fighter.Energy.Current);

            var hud = TestGame.Screen<TrainingMinigameHud>(40);
            Trainee.Begin(hud);

            // A tap beside the lit zone costs the multiplier; taps on the lit zone fill it.
            TapToFill game = Object.FindObjectsOfType<TapToFill>().First(g => g.Pressable);
            Text multiplier = hud.transform.FindComponent<Text>("Title/Multiplier/TxtMultiplier");
            float last = 0;
            bool missed = false;
            TestGame.RunUntil(() =>
            {
                if (Time.realtimeSinceStartup - last < 0.2f || !game.Pressable) return !hud.GameTimer.IsEnabled;
                last = Time.realtimeSinceStartup;
                if (!missed && game.Multiplier > 2)
                {
                    hud.OnBtnInput(Trainee.Tap(hud.transform.FindComponent<RectButton>("BtnInput")));
                    Assert.Equal("x1", multiplier.text);
                    missed = true;
                }
                foreach (TargetZone zone in game.GetComponentsInChildren<TargetZone>())
                {
                    RectButton button = zone.transform.FindComponent<RectButton>("Button");
                    if (button.gameObject.activeSelf) zone.OnBtnTapped(Trainee.Tap(button));
                }
                return !hud.GameTimer.IsEnabled;
            }, 20);

            Assert.True(missed);
            Assert.True(game.Score >= 120, "score " + game.Score);
            Assert.Equal(game.Score.ToString("N0"), hud.transform.FindComponent<Text>("Title/Score/TxtScore").text);
            Assert.Equal(game.Score, GameState.Fighter.Training.GetHighScore("ms1"));
            Assert.Equal(3, Singleton<TrainingInfo>.Instance.GetStarsAwarded(false));
            Assert.Equal(new[] { "tst2", "tst3" }, tips);

            // The coach's closing words open, and the game leaves the minigame for the rewards.
            Taps.Dialog<NarrativeDialog>();
            TestGame.Screen<RewardsHud>(30);
            Assert.True(game == null, "the minigame was not destroyed");
            Assert.Equal("", TestGame.Exceptions);
        }

        /// <summary>Boxing's and Wrestling's sessions up to the last minigame of each are done, so every minigame is open.</summary>
        private const string MinigamesOpen = "{\"ss1\":1,\"trw1\":0,\"ms1\":1,\"ms3\":1,\"ms2\":1,\"ss2\":1}";

        /// <summary>
        /// From the start by taps: the session is played to its end, then the exp dialogs give the
        /// discipline its session exp for the stars won and the fighter the session's exp (half of
        /// it without a star), and the game goes back to the session select.
        /// </summary>
        private static void PlaySessionToItsEnd(string discipline, string id, string stars, Func<int> play)
        {
            // A player past the deck's tutorial, whom a levelled skill does not send to the deck.
            TitleHud title = TestGame.Start(save: Trainee.Save(10, true, stars).Replace("\"complete\":true", "\"complete\":true,\"deck\":2"));
            var sessions = Trainee.ToSessions(Trainee.ToGym(title), discipline, new List<string>());
            var session = (TrainingSession)Singleton<Data>.Instance.Training.GetNode(id);
            (int level, int exp, int gain) = (GameState.Fighter.State.Level, GameState.Fighter.State.Exp, session.GetPlayerExp());
            Trainee.Tap(Trainee.Node(sessions, id));
            TestGame.Screen<SessionOverviewHud>().OnBtnTrain(null);

            int won = play();

            // The results wait on a tap (a skill levelled by the fight); the exp dialogs go on alone.
            Assert.True(TestGame.RunUntil(() =>
            {
                Dialog dialog = Dialogger.Instance.ActiveDialog;
                if ((dialog is RewardDialog || dialog is SkillLevelDialog) && PrefabSingleton<ButtonManager>.Instance.enabled) dialog.OnBtnPrimary(HubPath.Tap(dialog));
                return FirstScene.Screen is SessionSelectHud;
            }, 60), "the session select did not open; open: " + FirstScene.Screen + ", " + Dialogger.Instance.ActiveDialog + "\n" + TestGame.Exceptions);
            Assert.Equal(session.GetSessionExp(won), GameState.Fighter.Training.GetDisciplineState(session.Discipline.Type).Exp);
            Assert.Equal((level, exp + (won > 0 ? gain : (gain + 1) / 2)), (GameState.Fighter.State.Level, GameState.Fighter.State.Exp));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Theory]
        [InlineData("td1", "ms1", nameof(TapToFill))]
        [InlineData("td2", "ms2", nameof(DotToDot))]
        [InlineData("td1", "ms3", nameof(SwingBar))]
        [InlineData("td1", "ms4", nameof(GolfBar))]
        [InlineData("td2", "ms5", nameof(MatchColours))]
        public void EachKindOfMinigamePlayedToItsEndGivesItsExpAndGoesBackToTheSessions(string discipline, string id, string kind)
        {
            PlaySessionToItsEnd(discipline, id, MinigamesOpen, () =>
            {
                var hud = TestGame.Screen<TrainingMinigameHud>(40);
                Minigame game = Trainee.Play(hud);
                Assert.Equal(kind, game.GetType().Name);
                int stars = Singleton<TrainingInfo>.Instance.Session.GetStarsAwarded(game.Score);
                // DotToDot's nodes are met by raycasts alone (see Trainee.Play): no star there.
                Assert.True(stars > 0 || kind == nameof(DotToDot), kind + " scored " + game.Score);
                return stars;
            });
        }

        [Fact]
        public void LeavingTheDotToDotPlayAreaBeforeTheFirstDotIsNoFail()
        {
            var sessions = Trainee.ToSessions(Trainee.ToGym(TestGame.Start(save: Trainee.Save(10, true, MinigamesOpen))), "td2", new List<string>());
            Trainee.Tap(Trainee.Node(sessions, "ms2"));
            TestGame.Screen<SessionOverviewHud>().OnBtnTrain(null);
            var hud = TestGame.Screen<TrainingMinigameHud>(40);
            Trainee.Begin(hud);
            DotToDot game = Object.FindObjectsOfType<DotToDot>().First(g => g.Pressable);

            // A touch lands in the play area and lifts before it reaches the first dot: the
            // pattern waits for the next touch, with no fail holding the input back.
            game.OnBtnPlayAreaEnter(null);
            game.OnBtnPlayAreaExit(null);
            Assert.True(game.Pressable, "the touch failed the pattern");
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void AGolfBarPowerTapNearTheSweetSpotScoresMostOfAFullHit()
        {
            // The accuracy zone is hit; the power zone (counter-clockwise, its sweet spot past its
            // end) only in its last part, before the sweet spot: each such hit scores, per
            // multiplier, at least half of the 8 between the minimum score (2) and a full hit (10).
            var late = new List<float>();
            PlaySessionToItsEnd("td1", "ms4", MinigamesOpen, () =>
            {
                var hud = TestGame.Screen<TrainingMinigameHud>(40);
                Trainee.Begin(hud);
                GolfBar game = Object.FindObjectsOfType<GolfBar>().First(g => g.Pressable);
                Func<string, RectTransform> rect = path => game.transform.FindComponent<RectTransform>(path);
                TestGame.RunUntil(() =>
                {
                    if (game.Pressable && hud.GameTimer.IsEnabled)
                    {
                        bool accuracy = rect("RingRoot/Ring/Accuracy").gameObject.activeSelf;
                        RectTransform shown = rect(accuracy ? "RingRoot/Ring/Accuracy" : "RingRoot/Ring/Power");
                        float start = shown.Find("Zone").localEulerAngles.z, zone = shown.FindComponent<Image>("Zone").fillAmount * 360;
                        float middle = rect("RingRoot/Ring/SliderRoot/Slider").localEulerAngles.z + 5;
                        if (accuracy ? middle > start - zone + 1 && middle < start - 1 : middle > start + 0.6f * zone && middle < start + zone - 1)
                        {
                            (int score, int multiplier) = (game.Score, game.Multiplier);
                            hud.OnBtnInput(Trainee.Tap(hud.transform.FindComponent<RectButton>("BtnInput")));
                            if (!accuracy) late.Add((game.Score - score) / (float)multiplier);
                        }
                    }
                    return !hud.GameTimer.IsEnabled;
                }, 20);
                return Singleton<TrainingInfo>.Instance.Session.GetStarsAwarded(game.Score);
            });

            Assert.NotEmpty(late);
            Assert.All(late, s => Assert.InRange(s, 4, 8));
        }

        [Fact]
        public void ASparringFightFoughtToItsEndGivesItsExpAndGoesBackToTheSessions()
        {
            // Boxing's first session, ss1, is fought as the tutorial's sparring fight: a coin toss
            // starts each round, the sides take turns to attack, and the draws and the AI's picks
            // decide the winner. The stars won (none for a loss) set the exp.
            PlaySessionToItsEnd("td1", "ss1", "{}", () =>
            {
                var combat = TestGame.Screen<CombatHud>(40);
                Assert.True(CombatTests.PlayFight(combat, m_Out), "the fight did not end");
                Assert.NotEqual(WinType.None, CombatInfo.Instance.Match.Result.WinMethod);
                return Singleton<TrainingInfo>.Instance.GetStarsAwarded(true);
            });
        }

        [Fact]
        public void ALockedSessionDoesNotOpenAndCostsNothing()
        {
            // Without the tutorial's sparring session, the minigame after it is locked.
            var sessions = Trainee.ToSessions(Trainee.ToGym(TestGame.Start(save: Trainee.Save(10, true))), "td1", new List<string>());

            Trainee.Tap(Trainee.Node(sessions, "ms1"));
            TestGame.Wait(2);

            Dialog locked = Dialogger.Instance.ActiveDialog;
            Assert.Equal(Singleton<Localiser>.Instance.Localise("dialog-locked-trainingnode"), locked.transform.FindComponent<Text>("Dialog/Main/Body/Txt").text);
            Assert.Same(sessions, FirstScene.Screen);
            Assert.Equal(10, GameState.Fighter.Energy.Current);
        }

        [Fact]
        public void QuittingAMinigameReturnsToTheSessionsWithoutAScore()
        {
            var sessions = Trainee.ToSessions(Trainee.ToGym(TestGame.Start(save: Trainee.Save(10, true, TutorialDone))), "td1", new List<string>());
            Trainee.Tap(Trainee.Node(sessions, "ms1"));
            TestGame.Screen<SessionOverviewHud>().OnBtnTrain(null);
            var hud = TestGame.Screen<TrainingMinigameHud>(40);
            TestGame.Wait(3);

            hud.OnBtnPause(null);
            Dialog pause = Dialogger.Instance.ActiveDialog;
            pause.OnBtnPrimary(Trainee.Tap(pause.transform.FindComponent<RectButton>("Dialog/Main/BtnPrimary")));

            TestGame.Screen<SessionSelectHud>();
            Assert.Equal(9, GameState.Fighter.Energy.Current);
            Assert.Equal(0, GameState.Fighter.Training.GetHighScore("ms1"));
            Assert.False(Singleton<TrainingInfo>.Instance.InTraining);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
