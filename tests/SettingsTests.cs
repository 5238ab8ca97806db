// The settings dialog that the side menu opens after the tutorial, and the logout from it.
using System.Linq;
using GooglePlayGames;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using Xunit;
using static Mmaf.Tests.Devices;

namespace Mmaf.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ALoggedInPlayerLogsOutFromTheSettingsAndTheTitleOpensForANewGuest()
        {
            Player p = NewPlayer();
            Create(p);
            GymHud gym = ToGym();

            // The top bar's options button opens the side menu; its Settings tile opens the settings.
            gym.GetComponentInChildren<StandardTopBar>().OnBtnOptions(null);
            var menu = gym.GetComponentInChildren<SideMenu>();
            Assert.True(TestGame.RunUntil(() => menu.IsActive && PrefabSingleton<ButtonManager>.Instance.enabled), "no side menu");
            SideMenuTile[] tiles = menu.GetComponentsInChildren<SideMenuTile>();
            Assert.Contains(tiles, t => t.Item.Btn == SideMenuBtn.Logout);
            Assert.DoesNotContain(tiles, t => t.Item.Btn == SideMenuBtn.Login);
            tiles.First(t => t.Item.Btn == SideMenuBtn.Settings).OnTapEnd(null);
            Assert.True(TestGame.RunUntil(() => CanvasSingleton<Dialogger>.Instance.ActiveDialog is SettingsDialog), "no settings");
            var settings = (SettingsDialog)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            TestGame.Wait(0.1);

            Assert.Contains(p.Id, PlayerPrefs.GetString("User"));
            Assert.True(Online(p));
            Assert.NotEqual((int)PlayerStatus.Offline, SavedStatus(p));

            // Logged in, the logout button shows; tapped, the game logs out and forgets the save.
            Assert.True(settings.transform.Find("Dialog/Main/BtnPrimary").gameObject.activeSelf);
            settings.OnBtnPrimary(Tap(settings, "Dialog/Main/BtnPrimary"));
            TestGame.Screen<TitleHud>();
            // The device's Google account is forgotten, so that no later start signs in to it.
            PlayGamesPlatform.TestSignOut();
            Assert.NotEqual(p.Id, GameState.User.Id);
            Assert.False(GameState.User.Network.LoggedIn);
            Assert.DoesNotContain(p.Id, PlayerPrefs.GetString("User"));
            Assert.Equal("", TestGame.Exceptions);

            // The server has the account logged out, saved as offline for the other players.
            Assert.False(Online(p));
            Assert.Equal((int)PlayerStatus.Offline, SavedStatus(p));
        }

        private static int SavedStatus(Player p)
        {
            return Call((ok, fail) => CanvasSingleton<Server>.Instance.GetUserData(p.Id, ok, fail)).DataAsText.ParseJson()["data"]["user"]["status"].Int;
        }

        /// <summary>Whether the server has the player online, as the game asks for a player's fighter.</summary>
        private static bool Online(Player p)
        {
            HTTP.Response response = Call((ok, fail) => CanvasSingleton<Server>.Instance.GetFighter(p.Id, p.FighterId, ok, fail));
            return response.DataAsText.ParseJson()["data"]["user"]["online"].Boolean;
        }
    }
}
