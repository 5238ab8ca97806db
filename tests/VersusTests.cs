// PvP, friends, challenges, lobby and messages between two players. Each player's account is
// made and logged in on the game as its own device would; the device not running takes its part
// through the game's own client calls (Server), with its own ids.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using GooglePlayGames;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using Xunit;
using static Mmaf.Tests.Devices;

namespace Mmaf.Tests
{
    /// <summary>
    /// The players of the versus and board tests, each on its own device: the running game is one
    /// device at a time.
    /// </summary>
    public static class Devices
    {
        public class Player
        {
            public string Id;
            public string Name;
            public string FighterId;
            /// <summary>The fighter as its device sends it into a match.</summary>
            public JsonObject Fighter;
            /// <summary>More of the fighter's states in its save, each led by a comma.</summary>
            public string States = "";
        }

        public static Player NewPlayer()
        {
            string hex = Guid.NewGuid().ToString("N");
            return new Player { Id = hex.Substring(0, 24), Name = "V" + hex.Substring(24, 8), FighterId = "f" + hex.Substring(8, 12) };
        }

        /// <summary>A returning player's save: tutorial (the deck's too) done, in the gym, with these friends and in this league.</summary>
        private static string Save(Player p, string league, Player[] friends)
        {
            var ids = new List<string>();
            Array.ForEach(friends, f => ids.Add("\"" + f.Id + "\""));
            return "{\"user\":{\"id\":\"" + p.Id + "\",\"username\":\"" + p.Name + "\",\"active\":\"" + p.FighterId + "\",\"status\":3,"
                 + "\"tutorial\":{\"persistence\":10,\"complete\":true,\"deck\":2},\"friends\":{\"f\":[" + string.Join(",", ids) + "]},\"leaderboard\":{\"l\":\"" + league + "\"}},"
                 + "\"fighters\":[{\"" + p.FighterId + "\":{\"state\":{\"id\":\"" + p.FighterId + "\",\"u\":\"" + p.Id + "\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"}" + p.States + "}}]}";
        }

        /// <summary>Starts the player's own device with its save, makes its account and logs in.</summary>
        public static void Create(Player p, string league = "a", params Player[] friends)
        {
            PlayGamesPlatform.TestSignOut();
            TestGame.Start(save: Save(p, league, friends));
            bool created = false;
            string failed = null;
            Kimura.Instance.CreateAccount(p.Name, p.Name + "@mail.example", "secret", "q", "a", () => created = true, () => failed = Kimura.Message);
            Assert.True(TestGame.RunUntil(() => created || failed != null), "no answer to create");
            Assert.Null(failed);
            LogIn(p);
            p.Fighter = GameState.Fighter.MatchSerialise();
        }

        /// <summary>Starts a fresh device and logs the player in there.</summary>
        public static void SwitchTo(Player p)
        {
            PlayGamesPlatform.TestSignOut();
            TestGame.Start();
            LogIn(p);
        }

        /// <summary>Logs the player in on the running device, as the login dialog does, and signs in to Play Games.</summary>
        private static void LogIn(Player p)
        {
            PlayGamesPlatform.TestSignIn(p.Id, p.Name, p.Name + "@mail.example");
            UserProfile downloaded = null;
            bool done = false;
            Kimura.Instance.Login(p.Name, "secret", u => downloaded = u, () => done = true, () => done = true);
            Assert.True(TestGame.RunUntil(() => downloaded != null || done), "no answer to login");
            Assert.NotNull(downloaded);
            Kimura.Instance.CheckLogin(downloaded, () => done = true, () => done = true);
            Assert.True(TestGame.RunUntil(() => done), "login not completed");
            Assert.True(GameState.User.Network.LoggedIn);
        }

        /// <summary>From the title screen: start, then the fighter management screen.</summary>
        public static FighterManagementHud ToManagement()
        {
            ((TitleHud)FirstScene.Screen).OnBtnStart(null);
            return TestGame.Screen<FighterManagementHud>();
        }

        /// <summary>From fighter management: the current fighter is chosen, the gym opens.</summary>
        public static GymHud ToGym()
        {
            ToManagement().GetComponentInChildren<FighterManagementPanel>().OnSelectFighter(null);
            GymHud gym = TestGame.Screen<GymHud>();
            // What the gym offers on arrival (the day's sponsor, its reward) the player takes and closes,
            // each dialog once it has had frames to start (shown before) and takes input.
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            int idle = 0;
            Dialog shown = null;
            while (idle < 6 && DateTime.UtcNow < end)
            {
                Dialog dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog;
                bool ready = dialog != null && dialog == shown && PrefabSingleton<ButtonManager>.Instance.enabled;
                if (ready && dialog is SponsorDialog && !GameState.User.Sponsors.HasClaimedToday())
                {
                    dialog.OnBtnPrimary(Tap(dialog, "BtnPrimary"));
                }
                else if (ready)
                {
                    dialog.OnBtnClose(Tap(dialog, "BtnClose"));
                }
                shown = dialog;
                idle = dialog == null && gym.isActiveAndEnabled && PrefabSingleton<ButtonManager>.Instance.enabled ? idle + 1 : 0;
                TestGame.Wait(0.5);
            }
            Assert.True(idle >= 6, "gym not ready");
            return gym;
        }

        /// <summary>The interaction of a tap on the named button, as the button itself makes it.</summary>
        public static Interaction Tap(UnityEngine.Component owner, string button)
        {
            return owner.transform.FindComponent<RectButton>(button).EventData;
        }

        /// <summary>Taps the gym's hotspot of that screen and runs until the screen is open.</summary>
        public static T Hotspot<T>(GymHud gym) where T : HudController
        {
            List<HotspotMarker> hotspots = MonoSingleton<SceneController>.Instance.GetEnvironment<GymController>().Hotspots;
            hotspots.Find(h => h.Screen == typeof(T).Name).OnBtnMarker(null);
            return TestGame.Screen<T>();
        }

        /// <summary>Runs a client call of the game's Server and answers the response.</summary>
        public static HTTP.Response Call(Action<Action<HTTP.Response>, Action> call)
        {
            HTTP.Response response = TryCall(call);
            Assert.False(response == null, "the call failed");
            return response;
        }

        /// <summary>Runs a client call of the game's Server and answers the response, or null if the call failed.</summary>
        private static HTTP.Response TryCall(Action<Action<HTTP.Response>, Action> call)
        {
            HTTP.Response response = null;
            bool failed = false;
            call(r => response = r, () => failed = true);
            Assert.True(TestGame.RunUntil(() => response != null || failed), "no answer");
            return response;
        }

        /// <summary>
        /// Repeats a client call, a second apart, until it answers 200; answers the last response. A poll
        /// fails at once while the game's own locked request runs (Server.SendMessage), so a failure is
        /// tried again too.
        /// </summary>
        public static HTTP.Response CallUntilFound(Action<Action<HTTP.Response>, Action> call, double seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            HTTP.Response response = TryCall(call);
            while ((response == null || response.status != 200) && DateTime.UtcNow < end)
            {
                TestGame.Wait(1);
                response = TryCall(call);
            }
            Assert.False(response == null, "the call failed");
            return response;
        }

        /// <summary>Opens the screen's friends panel on that tab and runs until its tiles are there.</summary>
        public static FriendPanel OpenFriends(HudController hud, FriendPanel.State state)
        {
            var panel = hud.GetComponentInChildren<FriendPanel>();
            panel.SetDefaultState(state);
            panel.OnBtnShow(null);
            Assert.True(TestGame.RunUntil(() => panel.IsActive && Tiles(panel).Count > 0, 10), "no " + state + " tiles");
            return panel;
        }

        /// <summary>From the gym's friends list, the running player challenges the friend; runs until the server has made the challenge.</summary>
        public static void ChallengeFromFriends(Player friend)
        {
            FriendPanel panel = OpenFriends(ToGym(), FriendPanel.State.Friends);
            Tiles(panel).Find(t => t.Item.UserId == friend.Id).OnTapEnd(null);
            var dialog = (DialogFriend)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            dialog.OnBtnFight(Tap(dialog, "BtnFight"));
            Assert.True(TestGame.RunUntil(() => Kimura.Instance.Challenge != null && Kimura.Instance.Challenge.CurrentState == ChallengeState.Requesting
                && !string.IsNullOrEmpty(Kimura.Instance.Challenge.SessionId)), "challenge not sent");
        }

        /// <summary>
        /// Takes the network away from the running device (nothing answers at the server's address)
        /// until the connection check finds it gone, and for that while of the game's time more;
        /// then it comes back.
        /// </summary>
        public static void GoOffline(double seconds)
        {
            var gone = new TcpListener(IPAddress.Loopback, 0);
            gone.Start();
            gone.Stop();
            string host = Environment.GetEnvironmentVariable("MMAF_HOST");
            try
            {
                Environment.SetEnvironmentVariable("MMAF_HOST", "127.0.0.1:" + ((IPEndPoint)gone.LocalEndpoint).Port);
                Assert.True(TestGame.RunUntil(() => !CanvasSingleton<Server>.Instance.HasConnection, 20), "the connection was not found gone");
                TestGame.Wait(seconds);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MMAF_HOST", host);
            }
        }

        /// <summary>The friends panel's tiles that show someone.</summary>
        public static List<FriendTile> Tiles(FriendPanel panel)
        {
            return panel.GetComponentInChildren<FriendTilePanel>(true).Tiles.FindAll(t => t.Item != null);
        }
    }

    public class VersusTests
    {
        [Fact]
        public void AFriendRequestIsPolledByItsRecipientAndTheAcceptByItsSender()
        {
            Player a = NewPlayer(), b = NewPlayer();
            Create(a);
            Create(b);

            // B finds A by name and asks.
            FriendPanel panel = ToManagement().GetComponentInChildren<FriendPanel>();
            panel.OnBtnShow(null);
            TestGame.Wait(1);
            panel.transform.FindComponent<UnityEngine.UI.InputField>("Panel/Popout/Search/BtnUsername/Input").text = a.Name;
            panel.OnBtnSearch(null);
            Assert.True(TestGame.RunUntil(() => Tiles(panel).Count > 0, 10), "A not found");
            Assert.Equal(a.Name, Tiles(panel)[0].Item.Username);
            Tiles(panel)[0].OnTapEnd(null);
            Assert.True(TestGame.RunUntil(() => GameState.User.Friends.Contains(FriendList.Pending, a.Id)), "no request sent");

            // A's device polls the request and A accepts it from the pending tab.
            SwitchTo(a);
            GymHud gym = ToGym();
            Assert.True(TestGame.RunUntil(() => GameState.User.Friends.Contains(FriendList.Requests, b.Id), 15), "request not polled");
            panel = OpenFriends(gym, FriendPanel.State.Pending);
            Assert.Equal(b.Name, Tiles(panel)[0].Item.Username);
            Tiles(panel)[0].OnTapEnd(null);
            Dialog confirm = CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            confirm.OnBtnPrimary(Tap(confirm, "BtnPrimary"));
            Assert.True(GameState.User.Friends.Contains(FriendList.Friend, b.Id));

            // The friends tab shows B, with B's fighter, though B is the only friend.
            panel.OnBtnFriends(null);
            Assert.True(TestGame.RunUntil(() => Tiles(panel).Count > 0 && Tiles(panel)[0].Item.Fighter != null, 10), "friend not shown");
            Assert.Equal(b.Name, Tiles(panel)[0].Item.Username);
            Assert.Equal(b.FighterId, Tiles(panel)[0].Item.FighterId);

            // B's device polls the accept.
            SwitchTo(b);
            ToGym();
            Assert.True(TestGame.RunUntil(() => GameState.User.Friends.Contains(FriendList.Friend, a.Id), 15), "accept not polled");
            Assert.False(GameState.User.Friends.Contains(FriendList.Pending, a.Id));
        }

        [Fact]
        public void AChallengeAcceptedIsFoughtTurnByTurnUntilTheOpponentQuitsAndTheWinIsScoredAndLevelsTheSkillUsed()
        {
            Player a = NewPlayer(), b = NewPlayer();
            Create(b, "a", a);
            Create(a, "a", b);

            // A challenges B from the friends list.
            ChallengeFromFriends(b);

            // B's device finds the challenge and accepts it with its fighter.
            Server server = CanvasSingleton<Server>.Instance;
            JsonObject open = Call((ok, fail) => server.GetAllUnfinishedMatches(b.Id, ok, fail)).DataAsText.ParseJson()["data"];
            string match = open[0]["_id"].String;
            var accept = new ChallengeMessage(b.Id, b.Name, b.FighterId, string.Empty, ChallengeState.Accept, a.Id, a.FighterId, match);
            Call((ok, fail) => server.PostChallengeAccept(match, accept.Serialise(), b.Fighter, ok, fail));

            // A's device polls the accept, joins the match and meets B's fighter.
            FriendVersusHud versus = TestGame.Screen<FriendVersusHud>(30);
            Assert.Equal(b.FighterId, CombatInfo.Instance.Opponent.Id);
            versus.OnBtnContinue(null);
            CombatHud combat = TestGame.Screen<CombatHud>(60);

            // Turns, each: A's hand reaches B, B sends its own; A plays the first of its level-0
            // moves beyond the basic ones that it holds and can pay for (a load gives a fighter
            // every training discipline's moves: boxing's m2 and wrestling's m9 and m10, each 2
            // stamina, the torso's cards when it attacks), else nothing, so that no one is hurt
            // and its stamina builds up, and locks; B reads A's choice and sends its own (none),
            // and A goes on to the next turn.
            Match fight = CombatInfo.Instance.Match;
            Assert.True(TestGame.RunUntil(() => fight.Rounds.Count > 0 && fight.TurnCount > 0, 60), "the first turn did not start");
            string used = null;
            for (int i = 0; i < 8 && used == null; i++)
            {
                int round = fight.Rounds.Count, turn = fight.TurnCount;
                HTTP.Response hand = CallUntilFound((ok, fail) => server.PollInit(a.FighterId, match, round, turn, ok, fail), 60);
                Assert.True(hand.status == 200, "A's hand not sent");
                Call((ok, fail) => server.PostInit(b.FighterId, match, round, turn, hand.DataAsText.ParseJson()["data"], ok, fail));
                Assert.True(TestGame.RunUntil(() => combat.GetOpponentSkills().Exists(s => s.Skill != null), 30), "B's hand not shown");
                UnityEngine.Transform lockButton = combat.GetComponentInChildren<CombatLockButton>(true).transform.Find("BtnLock");
                Assert.True(TestGame.RunUntil(() => lockButton.GetComponent<RectButton>().Interactable, 30), "A's turn did not open");
                CombatSkillItem move = combat.GetPlayerSkills().Find(s => s.Skill.Move.Discipline != Discipline.Basic && fight.Player.Stamina >= s.Skill.Stamina);
                move?.OnTapEnd(null);
                used = move != null && move.IsSelected ? move.Skill.Move.Id : null;
                combat.OnBtnLock(null);
                Assert.True(CallUntilFound((ok, fail) => server.PollChosen(a.FighterId, match, round, turn, ok, fail), 30).status == 200, "A's choice not sent");
                var none = new Dictionary<string, JsonObject> { { "skills", new List<JsonObject>().ToJson() } };
                Call((ok, fail) => server.PostChosen(b.FighterId, match, round, turn, none.ToJson(), ok, fail));
                Assert.True(TestGame.RunUntil(() => fight.TurnCount != turn || fight.Rounds.Count != round, 60), "the turn did not end");
            }
            Assert.True(used != null, "no move was played");

            // B quits: A's device polls the quit and wins, the result screen opens and A's PvP
            // points for the win reach the server.
            var quit = new ChallengeMessage(b.Id, b.Name, b.FighterId, string.Empty, ChallengeState.Quit, a.Id, a.FighterId, match);
            Call((ok, fail) => server.QuitMatch(match, quit.Serialise(), ok, fail));
            TestGame.Screen<RewardsHud>(60);
            Assert.Same(fight.Player, fight.Result.Winner);
            List<JsonObject> top = Call((ok, fail) => server.GetTopFighters(a.Id, a.FighterId, "tm1", ok, fail)).DataAsText.ParseJson()["data"].Array;
            JsonObject row = top.Find(f => f["fighterId"].String == a.FighterId);
            Assert.True(row != null, "A's points not sent");
            Assert.Equal(10, row["pvpPoints"].Int);

            // The results are shown one by one, each tapped on: the move, used once, goes up to
            // level 1, which a dialog tells; then the gym opens again.
            string frame = null;
            Assert.True(CombatTests.PlayOn(() =>
            {
                Dialog dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog;
                frame = dialog is SkillLevelDialog ? dialog.GetComponentInChildren<SkillFrame>().transform.FindComponent<UnityEngine.UI.Image>("ImgFrame").sprite.name : frame;
                return FirstScene.Screen is GymHud;
            }, 60), "the gym did not open again");
            Assert.Equal(1, GameState.Fighter.Skills.GetLevel(used));
            Assert.Equal("CardFrame2", frame);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void AnAcceptPolledWhileTheDeviceStillCountsItselfOfflineEndsTheChallengeForThePlayerToClose()
        {
            Player a = NewPlayer(), b = NewPlayer();
            Create(b, "a", a);
            Create(a, "a", b);
            ChallengeFromFriends(b);
            var challenge = (ChallengeDialog)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            string match = Kimura.Instance.Challenge.SessionId;

            // A's network goes for as long as the connection check and its retries take to give
            // up, then comes back; the next check is half a minute away.
            Server server = CanvasSingleton<Server>.Instance;
            GoOffline(18);

            // B accepts. A's device polls the accept but cannot join while it counts itself
            // offline: the challenge ends, and its dialog offers the close button.
            var accept = new ChallengeMessage(b.Id, b.Name, b.FighterId, string.Empty, ChallengeState.Accept, a.Id, a.FighterId, match);
            Call((ok, fail) => server.PostChallengeAccept(match, accept.Serialise(), b.Fighter, ok, fail));
            RectButton primary = challenge.transform.FindComponent<RectButton>("Dialog/Main/BtnPrimary");
            RectButton close = challenge.transform.FindComponent<RectButton>("Dialog/Main/Title/BtnClose");
            Assert.True(TestGame.RunUntil(() => !primary.Interactable && close.Interactable, 15), "the challenge did not end");
            Assert.False(server.HasConnection);
            challenge.OnBtnClose(close.EventData);
            Assert.True(TestGame.RunUntil(() => CanvasSingleton<Dialogger>.Instance.ActiveDialog == null), "the challenge dialog did not close");
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ALateAcceptOfAnEarlierChallengeIsCancelledAndTheChallengeWaitingStaysOpen()
        {
            Player a = NewPlayer(), b = NewPlayer(), c = NewPlayer();
            Create(b, "a", a);
            Create(c);
            Create(a, "a", b);
            Server server = CanvasSingleton<Server>.Instance;
            Func<Player, int> open = p => Call((ok, fail) => server.GetAllUnfinishedMatches(p.Id, ok, fail)).DataAsText.ParseJson()["data"].Count;

            // A's earlier challenge to C still waits when A challenges B from the friends list.
            var earlier = new ChallengeMessage(a.Id, a.Name, a.FighterId, string.Empty, ChallengeState.Request, c.Id, c.FighterId);
            string old = Call((ok, fail) => server.PostChallenge(earlier.Serialise(), ok, fail)).DataAsText.ParseJson()["data"]["_id"].String;
            FriendPanel panel = OpenFriends(ToGym(), FriendPanel.State.Friends);
            Tiles(panel).Find(t => t.Item.UserId == b.Id).OnTapEnd(null);
            var friend = (DialogFriend)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            friend.OnBtnFight(Tap(friend, "BtnFight"));
            Assert.True(TestGame.RunUntil(() => Kimura.Instance.Challenge != null && !string.IsNullOrEmpty(Kimura.Instance.Challenge.SessionId)), "challenge not sent");
            string waiting = Kimura.Instance.Challenge.SessionId;

            // C accepts the earlier one: A's device cancels that one and goes on waiting for B.
            var accept = new ChallengeMessage(c.Id, c.Name, c.FighterId, string.Empty, ChallengeState.Accept, a.Id, a.FighterId, old);
            Call((ok, fail) => server.PostChallengeAccept(old, accept.Serialise(), c.Fighter, ok, fail));
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (open(c) > 0 && DateTime.UtcNow < end)
            {
                TestGame.Wait(1);
            }
            Assert.Equal(0, open(c));
            Assert.Equal(1, open(b));
            Assert.Equal(waiting, Kimura.Instance.Challenge.SessionId);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void TheLobbyShowsThePlayersFullDeckByNameAndPairsTwoPlayersOfTheSameLeague()
        {
            // B's fighter has learned all ten skills to level 3 (4 cards each); its save holds no deck.
            Player a = NewPlayer(), b = NewPlayer();
            b.States = "," + Trainee.AllSkillsAtMax;
            Create(b);
            Hotspot<RankingsHud>(ToGym()).GetComponentInChildren<ProvingGroundsPanel>(true).OnBtnFight(null);
            LobbyVersusHud lobby = TestGame.Screen<LobbyVersusHud>(30);
            Assert.True(TestGame.RunUntil(() => Kimura.Instance.Challenge != null && Kimura.Instance.Challenge.CurrentState == ChallengeState.Requesting), "B not waiting");

            // The load's autofill gave B a full deck, whose name B's side of the profile shows.
            Assert.True(GameState.Fighter.Decks.IsActiveValid(), "B's deck is not full");
            var style = lobby.GetComponentInChildren<VersusProfilePanel>().transform.FindComponent<UnityEngine.UI.Text>("Player/Info/Style/TxtStyle");
            Assert.Equal(GameState.Fighter.Decks.Active.Name, style.text);
            Assert.Equal("", TestGame.Exceptions);

            // B waits in the lobby while A joins from the rankings on A's own device.
            Create(a);
            Hotspot<RankingsHud>(ToGym()).GetComponentInChildren<ProvingGroundsPanel>(true).OnBtnFight(null);
            TestGame.Screen<LobbyVersusHud>(30);
            Assert.True(TestGame.RunUntil(() => CombatInfo.Instance.Opponent != null && CombatInfo.Instance.Opponent.Id == b.FighterId, 30), "not paired with B");
            Assert.Equal(b.Id, Kimura.Instance.Challenge.Message.UserId);
            Assert.Equal(1, Kimura.Instance.Challenge.Index);
            Assert.False(string.IsNullOrEmpty(Kimura.Instance.Challenge.SessionId));
        }

        [Fact]
        public void AChallengeFromAnotherVersionIsTurnedDownUnseen()
        {
            Player a = NewPlayer(), b = NewPlayer();
            Create(b);
            Create(a);
            ToGym();

            // B's device, on an older build, challenges A.
            Server server = CanvasSingleton<Server>.Instance;
            string request = new ChallengeMessage(b.Id, b.Name, b.FighterId, string.Empty, ChallengeState.Request, a.Id, a.FighterId).Serialise().ToString()
                .Replace("\"version\":" + Game.VersionInt, "\"version\":" + (Game.VersionInt - 1));
            Call((ok, fail) => server.PostChallenge(request.ParseJson(), ok, fail));
            Func<int> open = () => Call((ok, fail) => server.GetAllUnfinishedMatches(b.Id, ok, fail)).DataAsText.ParseJson()["data"].Count;
            Assert.Equal(1, open());

            // A's device polls it and turns it down without showing it: B's challenge is closed.
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (open() > 0 && DateTime.UtcNow < end)
            {
                Assert.False(CanvasSingleton<Dialogger>.Instance.ActiveDialog is ChallengeDialog, "the challenge was shown");
                TestGame.Wait(1);
            }
            Assert.Equal(0, open());
            Assert.Null(Kimura.Instance.Challenge);
        }

        [Fact]
        public void AMessagePostedToThePlayerIsPolledIntoTheInbox()
        {
            Player a = NewPlayer();
            Create(a);
            GymHud gym = ToGym();

            const string text = "The new season starts today.";
            var info = new Dictionary<string, JsonObject> { { "type", "Info".ToJson() }, { "message", text.ToJson() } };
            Call((ok, fail) => CanvasSingleton<Server>.Instance.PostMessage(a.Id, info.ToJson(), ok, fail));
            Assert.True(TestGame.RunUntil(() => GameState.User.Messages.Messages.Exists(m => m.Summary == text), 15), "message not polled");

            gym.OnBtnMessages(null);
            Assert.True(TestGame.RunUntil(() => CanvasSingleton<Dialogger>.Instance.ActiveDialog is MessageDialog), "inbox not opened");
            MessageTilePanel inbox = CanvasSingleton<Dialogger>.Instance.ActiveDialog.GetComponentInChildren<MessageTilePanel>(true);
            Assert.True(TestGame.RunUntil(() => inbox.Tiles.Exists(t => t.Item != null && t.Item.Summary == text)), "message not listed");
        }
    }
}
