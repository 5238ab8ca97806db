// The options (music, sound, notifications) kept in PlayerPrefs, and the analytics events
// the game hands to its analytics service.
using System;
using System.Linq;
using GameAnalyticsSDK;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using Xunit;

namespace Mmaf.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Opens the options as a new player does: in the tutorial, the top bar's options button,
        /// here in the shop (where a start at the tutorial's equipment stage goes) once its words are read.
        /// </summary>
        private static OptionsDialog OpenOptions(bool fresh)
        {
            TitleHud title = TestGame.Start(fresh, Trainee.Save((int)TutorialStage.PurchaseEquipment, false));
            title.OnBtnStart(title.transform.FindComponent<RectButton>("BtnStart").EventData);
            var topBar = TestGame.Screen<ShopHud>(60).GetComponentInChildren<StandardTopBar>();
            // The tutorial dialog is closed first, so the dialog opened by the options button
            // becomes the active one.
            Taps.CloseTutorialDialog();
            topBar.OnBtnOptions(HubPath.Tap(topBar));
            // The cast fails if the active dialog is not the options dialog.
            var options = (OptionsDialog)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            TestGame.Wait(0.1);
            return options;
        }

        private static ToggleButton Toggle(OptionsDialog options, string name)
        {
            return options.transform.FindComponent<ToggleButton>("Dialog/Main/" + name);
        }

        /// <summary>A tap on the toggle, which flips it, handed on to the dialog's handler as the scene wires it.</summary>
        private static void Tap(ToggleButton button, Action<Interaction> handler)
        {
            // The press and release flip the toggle's own state before the handler reads its
            // EventData.
            button.OnPointerDown();
            button.OnPointerUp(true);
            handler(button.EventData);
        }

        [Fact]
        public void MusicSoundAndNotificationsTurnedOffInTheOptionsStayOffAtTheNextStart()
        {
            OptionsDialog options = OpenOptions(true);
            Assert.True(Toggle(options, "BtnMusic").Active);
            Assert.True(Toggle(options, "BtnSound").Active);
            Assert.True(Toggle(options, "BtnNotification").Active);
            // The event count is marked here, so only events from this test's taps are compared.
            int sent = GameAnalytics.DesignEvents.Count;

            Tap(Toggle(options, "BtnMusic"), options.OnBtnMusic);
            Tap(Toggle(options, "BtnSound"), options.OnBtnSound);
            Tap(Toggle(options, "BtnNotification"), options.OnBtnNotification);
            TestGame.Wait(0.1);

            Assert.True(PrefabSingleton<Audio>.Instance.IsMusicMuted());
            Assert.True(PrefabSingleton<Audio>.Instance.IsSfxMuted());
            Assert.Equal(1, PlayerPrefs.GetInt("musicMuted"));
            Assert.Equal(1, PlayerPrefs.GetInt("sfxMuted"));
            Assert.Equal(0, PlayerPrefs.GetInt("allowNotify"));
            // Only events starting with "button:options" are kept. They must come in the order the
            // three toggles were tapped, each reporting 0.
            Assert.Equal(new[] { "button:options:Music=0", "button:options:FX=0", "button:options:Notify=0" },
                GameAnalytics.DesignEvents.GetRange(sent, GameAnalytics.DesignEvents.Count - sent).FindAll(e => e.StartsWith("button:options")));

            // The second start keeps the device's prefs, and the toggles must read them back as
            // off.
            options = OpenOptions(false);
            Assert.True(PrefabSingleton<Audio>.Instance.IsMusicMuted());
            Assert.True(PrefabSingleton<Audio>.Instance.IsSfxMuted());
            Assert.False(Toggle(options, "BtnMusic").Active);
            Assert.False(Toggle(options, "BtnSound").Active);
            Assert.False(Toggle(options, "BtnNotification").Active);

            // Turned on again, music plays and the choice is saved.
            Tap(Toggle(options, "BtnMusic"), options.OnBtnMusic);
            TestGame.Wait(0.1);
            Assert.False(PrefabSingleton<Audio>.Instance.IsMusicMuted());
            Assert.Equal(0, PlayerPrefs.GetInt("musicMuted"));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void TheCreditsFromTheSideMenuRollToTheirEndAndClose()
        {
            // A returning player, today's sponsor reward claimed.
            GymHud gym = HubPath.ToGym("{\"user\":{\"id\":\"credits-user\",\"username\":\"Roller\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true},"
                                     + "\"sponsors\":{\"i\":\"sp1\",\"c\":{\"sp1\":1}}},\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"credits-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"}}}]}");
            var topBar = gym.GetComponentInChildren<StandardTopBar>();
            topBar.OnBtnOptions(HubPath.Tap(topBar));
            var menu = gym.GetComponentInChildren<SideMenu>();
            // The wait lasts until the menu is open and ButtonManager is enabled, before a tile is
            // tapped.
            Assert.True(TestGame.RunUntil(() => menu.IsActive && PrefabSingleton<ButtonManager>.Instance.enabled), "no side menu");
            SideMenuTile credits = menu.GetComponentsInChildren<SideMenuTile>().First(t => t.Item.Btn == SideMenuBtn.Credits);
            credits.OnTapEnd(HubPath.Tap(credits));

            var dialog = Taps.Dialog<CreditsDialog>();
            RectTransform text = dialog.transform.FindRect("Dialog/Main/Text");
            // More than one child under Text is taken to mean the credits have been filled in.
            Assert.True(TestGame.RunUntil(() => text.childCount > 1), "no credits");
            float start = text.anchoredPosition.y;
            // The roll is shown by the text's anchored y position rising above where it started.
            Assert.True(TestGame.RunUntil(() => text.anchoredPosition.y > start), "the credits did not roll");
            // The dialog closes by itself when the roll ends; the wait allows 60 for this.
            Assert.True(TestGame.RunUntil(() => Dialogger.Instance.ActiveDialog == null, 60), "the credits did not end");
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void TheFirstSessionIsReportedOnlyOnTheFirstStartOnADevice()
        {
            int sent = GameAnalytics.DesignEvents.Count;
            TestGame.Start();
            // Exactly one of the new events must be firstSession.
            Assert.Single(GameAnalytics.DesignEvents.GetRange(sent, GameAnalytics.DesignEvents.Count - sent), "firstSession");

            // Another player's save on the same device is no first session either.
            sent = GameAnalytics.DesignEvents.Count;
            // A new guest id on a device that is kept must not count as a first session.
            TestGame.Start(fresh: false, save: "{\"user\":{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"username\":\"Guest\"},\"fighters\":[]}");
            Assert.DoesNotContain("firstSession", GameAnalytics.DesignEvents.GetRange(sent, GameAnalytics.DesignEvents.Count - sent));
        }
    }
}
