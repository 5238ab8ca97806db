// Combat (PvE, sparring, tutorial fights) as the game sets each fight up, with the AI
// choosing the opponent's cards, through to the result screen.
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Mmaf.Tests
{
    public class CombatTests
    {
        // A user whose tutorial is complete, with one fighter of team tm1, who has had today's
        // sponsor reward.
        private const string Save = "{\"user\":{\"id\":\"seed-user\",\"username\":\"Seeder\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true},"
                                  + "\"sponsors\":{\"i\":\"sp1\",\"c\":{\"sp1\":1}}},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"seed-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"}}}]}";

        private readonly ITestOutputHelper m_Out;

        public CombatTests(ITestOutputHelper output)
        {
            m_Out = output;
        }

        /// <summary>
        /// Plays the player's side as a player would: once the lock button takes taps (no dialog over it), taps
        /// each card in hand (a card the stamina left cannot pay for ignores the tap) and locks.
        /// </summary>
        internal static void PlayTurn(CombatHud hud)
        {
            var lockButton = hud.GetComponentInChildren<CombatLockButton>(true);
            if (Taps.Hittable(lockButton.transform.Find("BtnLock").GetComponent<RectButton>()))
            {
                hud.GetPlayerSkills().ForEach(s => s.OnTapEnd(null));
                hud.OnBtnLock(null);
            }
        }

        /// <summary>The combat manager that the combat type handler added, or null before it has.</summary>
        internal static CombatManager Manager(CombatHud hud)
        {
            return hud.transform.Find("CombatManager").GetComponents<CombatManager>().FirstOrDefault();
        }

        /// <summary>
        /// Plays on as a player does until done: a second after a dialog opens (a second of
        /// unscaled time, as the tutorial's dialogs stop the game's time), once its button takes
        /// taps, taps it on (a tutorial text's close, an exp dialog's skip, the others' primary
        /// button, which also steps the tutorial's card and collide lessons on), and in a fight
        /// plays each turn.
        /// </summary>
        internal static bool PlayOn(System.Func<bool> done, double seconds)
        {
            Dialog open = null;
            float openedAt = 0;
            return TestGame.RunUntil(() =>
            {
                Dialog dialog = Dialogger.Instance.ActiveDialog;
                if (dialog != open)
                {
                    open = dialog;
                    openedAt = Time.realtimeSinceStartup;
                }
                else if (dialog != null && Time.realtimeSinceStartup - openedAt > 1)
                {
                    RectButton button = dialog.transform.FindComponent<RectButton>(dialog is TutorialDialog ? "BtnClose" : dialog is ExpDialog ? "BtnSkip" : "Dialog/Main/BtnPrimary");
                    if (Taps.Hittable(button))
                    {
                        var tap = new Interaction(button.Transform, button);
                        if (dialog is ExpDialog exp) exp.OnBtnSkip(tap);
                        else if (!(dialog is TutorialDialog)) dialog.OnBtnPrimary(tap);
                        button.OnTap.End.Invoke(tap);
                        openedAt = Time.realtimeSinceStartup;
                    }
                }
                if (FirstScene.Screen is CombatHud hud) PlayTurn(hud);
                return done();
            }, seconds);
        }

        /// <summary>Plays the fight on the open combat screen, as a player does, until the game leaves it.</summary>
        internal static bool PlayFight(CombatHud hud, ITestOutputHelper output, double seconds = 240)
        {
            int last = -1;
            return PlayOn(() =>
            {
                Match m = CombatInfo.Instance.Match;
                if (m != null && m.Rounds.Count * 100 + m.TurnCount != last)
                {
                    last = m.Rounds.Count * 100 + m.TurnCount;
                    output.WriteLine($"t={Time.time:F0} round {m.Rounds.Count} turn {m.TurnCount}: health {m.Player.Health}/{m.Opponent.Health}, stamina {m.Player.Stamina}/{m.Opponent.Stamina}");
                }
                return !(FirstScene.Screen is CombatHud);
            }, seconds);
        }

        [Fact]
        public void APracticeFightFromTheFightMenuIsPlayedToAResult()
        {
            Trainee.ToGym(TestGame.Start(save: Save));
            SceneController.Instance.GetEnvironment<GymController>().FindHotspot(typeof(CombatSelectHud)).OnBtnMarker(null);
            var select = TestGame.Screen<CombatSelectHud>();
            TestGame.RunUntil(() => select.GetComponentInChildren<ButtonTilePanel>().Tiles.Count == 5, 5);

            // The fourth tile: a practice fight against a quick fighter, the AI calculating.
            select.GetComponentInChildren<ButtonTilePanel>().Tiles[3].OnTapEnd(null);
            var combat = TestGame.Screen<CombatHud>();
            Match match = CombatInfo.Instance.Match;
            Assert.Equal(MatchType.PvE, match.Type);
            Assert.Equal(GameLocation.Quick, match.Location);
            Assert.True(TestGame.RunUntil(() => Manager(combat)?.OpponentAi != null, 30), "the fight did not start");
            Assert.IsType<PvECombatManager>(Manager(combat));
            Assert.IsType<CalculatingAi>(Manager(combat).OpponentAi);

            Assert.True(PlayFight(combat, m_Out), "the fight did not end");

            m_Out.WriteLine($"{FirstScene.Screen}: {(match.Result.Winner == match.Player ? "won" : "lost")} by {match.Result.WinMethod}");
            Assert.IsType<RewardsHud>(FirstScene.Screen);
            Assert.NotEqual(WinType.None, match.Result.WinMethod);
            Assert.True(match.Player.Health <= 0 || match.Opponent.Health <= 0 || match.Rounds.Count == 3);
            FighterState record = GameState.Fighter.State;
            Assert.Equal(match.Result.Winner == match.Player ? (1, 0) : (0, 1), (record.Wins, record.Losses));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void APracticeFightIsFoughtWithTheFightersFortyCardDeck()
        {
            // A returning fighter who has learned all ten skills at level 3 (4 cards each); the load's autofill makes them its deck.
            string save = Trainee.Save(10, true).Replace("\"team\":", Trainee.AllSkillsAtMax + ",\"team\":");
            var menu = HubPath.ToHotspot<CombatSelectHud>(HubPath.ToGym(save)).GetComponentInChildren<ButtonTilePanel>();
            Assert.True(TestGame.RunUntil(() => menu.Tiles.Count == 5, 5), "the fight menu is not full");
            menu.Tiles[3].OnTapEnd(HubPath.Tap(menu.Tiles[3]));
            var combat = TestGame.Screen<CombatHud>();
            Match match = CombatInfo.Instance.Match;
            Assert.True(TestGame.RunUntil(() => Manager(combat)?.OpponentAi != null, 30), "the fight did not start");

            // The player's cards are the active deck: 40, Wrestling's m9 and m10 among them.
            List<string> deck = match.Player.Deck.Skills.Select(s => s.Id).OrderBy(id => id).ToList();
            Assert.Equal(GameState.Fighter.Decks.Active.Skills.OrderBy(id => id), deck);
            Assert.Equal(40, deck.Count);
            Assert.Equal(8, deck.Count(id => id == "m9" || id == "m10"));
            Assert.True(PlayFight(combat, m_Out), "the fight did not end");

            Assert.IsType<RewardsHud>(FirstScene.Screen);
            Assert.NotEqual(WinType.None, match.Result.WinMethod);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ASparringSessionIsFoughtAgainstItsCoachAndLeavesTheRecordAlone()
        {
            // Wrestling's first session (ms2) is done, so its sparring session (ss2) is open.
            TitleHud title = TestGame.Start(save: Trainee.Save(10, true, "{\"ss1\":1,\"trw1\":0,\"ms2\":1}"));
            var sessions = Trainee.ToSessions(Trainee.ToGym(title), "td2", new List<string>());
            Trainee.Tap(Trainee.Node(sessions, "ss2"));
            TestGame.Screen<SessionOverviewHud>().OnBtnTrain(null);

            var combat = TestGame.Screen<CombatHud>(40);
            Match match = CombatInfo.Instance.Match;
            Assert.Equal(MatchType.Sparring, match.Type);
            Assert.Equal("Coach", match.Opponent.Profile.Name);
            Assert.Equal(20, match.Opponent.MaxHealth);
            Assert.True(TestGame.RunUntil(() => Manager(combat) != null, 30), "the fight did not start");
            Assert.IsType<SparringCombatManager>(Manager(combat));
            Assert.IsType<HardestAi>(Manager(combat).OpponentAi);
            Assert.True(PlayFight(combat, m_Out), "the fight did not end");

            m_Out.WriteLine($"{FirstScene.Screen}: {(match.Result.Winner == match.Player ? "won" : "lost")} by {match.Result.WinMethod}");
            Assert.IsType<RewardsHud>(FirstScene.Screen);
            Assert.NotEqual(WinType.None, match.Result.WinMethod);
            Assert.Equal((0, 0), (GameState.Fighter.State.Wins, GameState.Fighter.State.Losses));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void TheTutorialsIntroFightIsWonAgainstTheTeamsIntroCoach()
        {
            TestGame.Start(save: Trainee.Save((int)TutorialStage.CreateFighter, false)).OnBtnStart(null);
            TestGame.Screen<TutorialGymHud>(60);
            Assert.Equal(new[] { "tue5" }, Trainee.ReadTutorialDialogs(1));

            var combat = TestGame.Screen<CombatHud>(40);
            Match match = CombatInfo.Instance.Match;
            Assert.Equal(MatchType.Tutorial, match.Type);
            Assert.Equal(GameState.Fighter.Team.CurrentTeam.IntroCoach.Name, match.Opponent.Profile.Name);
            Assert.True(TestGame.RunUntil(() => Manager(combat) != null, 30), "the fight did not start");
            Assert.IsType<TutorialIntroCombatManager>(Manager(combat));
            Assert.True(PlayFight(combat, m_Out), "the fight did not end");

            Assert.IsType<RewardsHud>(FirstScene.Screen);
            // Won, by whatever the draws give: the fight has three rounds, and no round is scripted.
            Assert.Same(match.Player, match.Result.Winner);
            // The Easiest opponent played cards of its own, chosen through its tuning.
            Assert.Contains(match.Stamp.Rounds.SelectMany(r => r.Turns).SelectMany(t => t.Results), r => r.OpponentEndSkill != null);

            // The rewards tapped through, the tutorial goes back to the gym for its next stage.
            Assert.True(PlayOn(() => FirstScene.Screen is TutorialGymHud, 60), "the gym did not open again; open: " + FirstScene.Screen);
            Assert.Equal(TutorialStage.IntroFight, TutorialManager.Instance.GetStage());
            Assert.Equal("", TestGame.Exceptions);
        }
    }
}
