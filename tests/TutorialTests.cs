// Job 13: tutorials and onboarding. A new player's run goes on from the tutorial stage the save
// holds, through the stage's dialogs and hands; tips and onboarding dialogs come when the code says.
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Mmaf.Tests
{
    public class TutorialTests
    {
        /// <summary>Whether a tutorial hand points at the tile's button (the hand tags what it points at).</summary>
        private static bool Pointed(Component tile)
        {
            return tile.transform.Find("Button").tag == TutorialManager.Tag;
        }

        [Fact]
        public void AfterTheIntroFightTheTutorialLeadsToTheFirstTrainingSession()
        {
            TestGame.Start(save: Trainee.Save((int)TutorialStage.IntroFight, false)).OnBtnStart(null);

            TestGame.Screen<TutorialGymHud>(40);
            var read = Trainee.ReadTutorialDialogs(2);
            var choose = TestGame.Screen<TutorialDisciplineHud>();
            read.AddRange(Trainee.ReadTutorialDialogs(1));
            choose.OnBtnContinue(null);
            Assert.Equal(TutorialStage.ChooseDisciplines, TutorialManager.Instance.GetStage());

            var disciplines = TestGame.Screen<DisciplineSelectHud>();
            read.AddRange(Trainee.ReadTutorialDialogs(1));
            var tiles = disciplines.GetComponentInChildren<TrainingDisciplinePanel>().Tiles;
            Assert.True(Pointed(tiles[0]) && Pointed(tiles[1]), "no hand on the first two disciplines");
            Trainee.Tap(tiles[0]);
            Assert.False(Pointed(tiles[0]));

            var sessions = TestGame.Screen<SessionSelectHud>();
            read.AddRange(Trainee.ReadTutorialDialogs(1));
            TrainingNodeTile first = sessions.GetComponentInChildren<TrainingNodePanel>().Tiles[0];
            Assert.Equal("ss1", first.Id);
            Assert.True(Pointed(first), "no hand on the first session");
            Trainee.Tap(first);

            TestGame.Screen<SessionOverviewHud>();
            read.AddRange(Trainee.ReadTutorialDialogs(1));

            Assert.Equal(new[] { "tue10", "tue11", "tue12", "tue13", "tue14", "tue15" }, read);
            Assert.Equal(new[] { Discipline.Boxing, Discipline.Wrestling }, GameState.Fighter.Training.GetUnlockedDisciplines());
            Assert.Equal(TutorialStage.ChooseDisciplines, TutorialManager.Instance.GetStage());
        }

        [Fact]
        public void TheQuestRewardStageEndsTheTutorialInTheGym()
        {
            TestGame.Start(save: Trainee.Save((int)TutorialStage.QuestReward, false)).OnBtnStart(null);

            TestGame.Screen<GymHud>(40);
            var read = Trainee.ReadTutorialDialogs(1);

            Assert.Equal(new[] { "tue33" }, read);
            Assert.True(TutorialManager.Instance.IsComplete());
            Assert.Equal(0, GameState.User.FirstTime.PlaySessions);
            TestGame.Wait(1);
            Assert.Contains("\"complete\":true", PlayerPrefs.GetString("User"));

            // The next start goes past the tutorial, to the fighters.
            TestGame.Start(fresh: false).OnBtnStart(null);
            TestGame.Screen<FighterManagementHud>();
        }

        [Fact]
        public void AFighterAtLevelFiveWithoutANicknameGetsTheNicknameTipOnce()
        {
            string save = Trainee.Save(10, true, fighterState: ",\"lvl\":5").Replace("\"team\":", "\"nickname\":{\"n\":\"The Rookie\"},\"team\":");
            Trainee.ToGym(TestGame.Start(save: save));

            var tip = Assert.IsType<NarrativeDialog>(Dialogger.Instance.ActiveDialog);
            Assert.Equal(Singleton<Localiser>.Instance.Localise("dialog-onboarding-nickname"), tip.transform.FindComponent<Text>("Dialog/Main/Body/Txt").text);
            Assert.True(GameState.User.Onboarding.ShownNickname);
            Assert.Null(OnboardingManager.Instance.TrySpawn(OnboardingType.Nickname));
        }
    }
}
