// The debug menu and the debug screens.
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using LanbeTia.Unity.Mmaf.Debugging;
using Mmaf.Host;
using Xunit;

namespace Mmaf.Tests
{
    public class DebugTests
    {
        [Fact]
        public void TheDebugMenuStaysShutOutsideADebugBuild()
        {
            TestGame.Start();

            // The start hides the menu: outside a debug build it draws nothing, not even its Show button.
            Assert.False(DebugMenu.Instance.enabled);
            Assert.False(DebugMenu.Instance.Enable);
            // Its skip options do nothing.
            Options.SkipTrainingStars = 3;
            Options.SkipStoryStars = 3;
            Assert.False(Options.SkipTraining);
            Assert.False(Options.SkipStory);
            Options.SkipTrainingStars = 0;
            Options.SkipStoryStars = 0;
        }

        // A player past the tutorial, with a fighter for the debug screens to show, who has had
        // today's sponsor reward.
        private const string Save = "{\"user\":{\"id\":\"seed-user\",\"username\":\"Seeder\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true},"
                                  + "\"sponsors\":{\"i\":\"sp1\",\"c\":{\"sp1\":1}}},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"seed-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"}}}]}";

        /// <summary>
        /// Starts with the save and, on the title, opens the debug screen as the menu's Debug Hud
        /// window does, then goes back from it to the gym. (From the gym the window cannot be
        /// used: the gym's exit plays its hotspots' transitions after the debug environment has
        /// taken the gym's place, and they are gone.)
        /// </summary>
        private static T OpenAndLeave<T>(Action<T> look = null) where T : HudController
        {
            TestGame.Start(save: Save);
            FirstScene.Screen.GoToDebugHud<T>();
            T screen = TestGame.Screen<T>();
            TestGame.Wait(1);
            look?.Invoke(screen);
            var bar = screen.GetComponentInChildren<TopBar>();
            Taps.Tap(Taps.Button(bar, "Bar/BtnBack"), bar.OnBtnBack);
            TestGame.Screen<GymHud>();
            Assert.Equal("", TestGame.Exceptions);
            return screen;
        }

        [Fact]
        public void EachDebugScreenOpensAndGoesBackToTheGym()
        {
            // The skill screen opens on the tab None with the fighter's skills of every discipline;
            // two tabs on (past Basic), Boxing's alone.
            OpenAndLeave<DebugSkillHud>(hud =>
            {
                var list = hud.GetComponentInChildren<DebugSkillPanel>();
                Func<IEnumerable<string>> shown = () => list.GameData.Select(d => d.Id).OrderBy(id => id);
                Assert.Equal(GameState.Fighter.Skills.States.Select(s => s.Id).OrderBy(id => id), shown());
                var tabs = hud.GetComponentInChildren<FilterPanel>();
                Taps.Tap(Taps.Button(tabs, "BtnNext"), tabs.OnBtnNext);
                Taps.Tap(Taps.Button(tabs, "BtnNext"), tabs.OnBtnNext);
                Assert.True(TestGame.RunUntil(() => shown().SequenceEqual(new[] { "m2" })), "Boxing: " + string.Join(",", shown()));
            });
            OpenAndLeave<DebugAnimHud>();
            OpenAndLeave<DebugParticleHud>();
        }
    }
}
