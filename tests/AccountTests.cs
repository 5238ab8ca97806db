// The title screen's login, the account created and merged, and the client's calls to the
// server (Kimura) reaching its callbacks with what was sent.
using System;
using System.Net;
using System.Net.Sockets;
using GooglePlayGames;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Mmaf.Tests.Devices;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Mmaf.Tests
{
    /// <summary>
    /// Drives the account flows end to end against a running game. Each test starts the game
    /// through TestGame with a save of its own, then taps the title screen's and the login dialog's
    /// panels through the handlers their buttons call. It then checks GameState.User and the active
    /// screen. Server calls on the Kimura singleton are asynchronous, so each call is followed by
    /// TestGame.RunUntil on a flag that its callback sets. The Google sign-in and the environment
    /// variables are process-wide, so each test that changes them sets them back in a finally
    /// block.
    /// </summary>
    public class AccountTests
    {
        private static string NewName()
        {
            // The name is K plus the first 10 hex digits of a new GUID, 11 characters in all, so
            // tests that share one server are very unlikely to meet a name that is already taken.
            return "K" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>A device of its own: the guest that a save of its own holds, so that each test's account is new.</summary>
        private static TitleHud StartOnNewDevice()
        {
            // The user id is a fresh 32-digit GUID in N format and the fighter list is empty, so
            // the game starts as a guest with no account and no fighter. TestGame.Start hands back
            // the title screen's hud.
            return TestGame.Start(save: "{\"user\":{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"username\":\"Guest\"},\"fighters\":[]}");
        }

        /// <summary>The tap on the button at path under the panel, as the button itself hands it on.</summary>
        private static Interaction Tap(Component panel, string path)
        {
            // Reads the EventData of the RectButton at path beneath the panel, so a handler gets
            // the same Interaction the button carries and not a null tap.
            return panel.transform.FindComponent<RectButton>(path).EventData;
        }

        /// <summary>Opens the login dialog, signs in with Google and gives the username; answers the dialog.</summary>
        private static Transform GiveUsername(TitleHud title, string name)
        {
            title.OnBtnLogin(Tap(title, "BtnLogin"));
            // The login tap opens a dialog through the Dialogger singleton; its Dialog/Main child
            // holds each step panel looked up here and by the callers, which is why it is
            // returned.
            Transform dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog.transform.Find("Dialog/Main");
            TestGame.Wait(0.2);
            var google = dialog.FindComponent<LoginStatePanel>("Login");
            google.OnBtnGoogle(Tap(google, "BtnGoogle"));
            var username = dialog.FindComponent<UsernameStatePanel>("Username");
            // The sign-in is answered asynchronously, so the test waits for the username panel.
            // RunUntil returns false on timeout, and the message names the step that never came.
            Assert.True(TestGame.RunUntil(() => username.gameObject.activeSelf), "no username step");
            // The text is set directly, and OnEndEdit is called as the field would call it on
            // losing focus, before the continue handler reads the name.
            username.transform.FindComponent<InputField>("Attempting/BtnUsername/Input").text = name;
            username.OnEndEdit();
            username.OnBtnCheckUsername(Tap(username, "Attempting/BtnContinue"));
            return dialog;
        }

        [Fact]
        public void ANewPlayerCreatesAnAccountThroughTheLoginDialogAndGoesOnToMakeAFighter()
        {
            TitleHud title = StartOnNewDevice();
            string name = NewName();
            // The Google id is g plus the fresh name, so no account holds this sign-in yet and the
            // dialog must ask for a username.
            PlayGamesPlatform.TestSignIn("g" + name, "Player", name + "@gmail.example");
            try
            {
                // No account has this sign-in, and nobody has the username yet.
                Transform dialog = GiveUsername(title, name);
                var question = dialog.FindComponent<LoginQuestionPanel>("Question");
                Assert.True(TestGame.RunUntil(() => question.gameObject.activeSelf), "no question step");

                // The player opens the list of questions, picks one and answers it.
                var questions = question.transform.FindComponent<ComboFolder>("QuestionPanel/Title");
                // The folder opens on the tap end of its Button child. The item's object name,
                // lcd2, becomes ChosenQuestion, which the server later returns for the name.
                questions.OnTapEnd(Tap(questions, "Button"));
                var pick = questions.transform.FindComponent<ComboItem>("Active/Content/lcd2");
                pick.OnTapEnd(Tap(pick, "Button"));
                Assert.Equal("lcd2", question.ChosenQuestion);
                question.transform.FindComponent<InputField>("BtnAnswer/Input").text = "Smith";
                question.OnEndEdit();
                question.OnBtnContinue(Tap(question, "BtnContinue"));

                TestGame.Screen<FighterCreationHud>();
            }
            finally
            {
                // The sign-out sits in finally so that a failing assert inside does not leave the
                // test sign-in in place for the tests that run after.
                PlayGamesPlatform.TestSignOut();
            }
            Assert.Equal(name, GameState.User.Name);
            Assert.Equal(AccountState.Active, GameState.User.Network.State);
            Assert.True(GameState.User.Network.LoggedIn);
            Assert.Null(CanvasSingleton<Dialogger>.Instance.ActiveDialog);
            // TestGame.Exceptions is compared with the empty string, so any exception the game
            // logged fails the test and shows its text.
            Assert.Equal("", TestGame.Exceptions);

            // The server keeps the account under the name, with the question picked.
            string asked = null;
            // The two nulls leave CheckUsername's other outcomes without a handler, so a failure
            // here shows up as the RunUntil timeout and not as a message.
            MonoSingleton<Kimura>.Instance.CheckUsername(name, (q, id) => asked = q, null, null);
            Assert.True(TestGame.RunUntil(() => asked != null), "username not kept");
            Assert.Equal("lcd2", asked);
        }

        [Fact]
        public void ARegisteredPlayerIsSignedInOnTheTitleScreenWhenTheGameStartsAgain()
        {
            // A player past the tutorial registers; the game keeps the account in its save.
            string id = Guid.NewGuid().ToString("N"), name = NewName(), googleId = "g" + name;
            // The save marks the tutorial complete and holds one fighter, f1, owned by the user.
            // This is why the restarted game goes to fighter management and not to fighter
            // creation.
            TestGame.Start(save: "{\"user\":{\"id\":\"" + id + "\",\"username\":\"Guest\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true}},"
                               + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"" + id + "\",\"loc\":\"loc1\",\"di\":[2]}}}]}");
            bool created = false;
            // The third argument is the password slot, as Login's use below shows. Here it gets
            // the Google id through HashToMD5, and the answer goes through it as well.
            MonoSingleton<Kimura>.Instance.CreateAccount(name, name + "@gmail.example", googleId.HashToMD5(), "lcd1", "Rex".HashToMD5(), () => created = true, null);
            Assert.True(TestGame.RunUntil(() => created), "not created");
            TestGame.Wait(0.2);

            // The next launch, still signed in to Google.
            TitleHud.VisitedAlready = false;
            PlayGamesPlatform.TestSignIn(googleId, name, name + "@gmail.example");
            try
            {
                // With fresh set to false, the game restarts on the save it kept, which now holds
                // the account, instead of being given a new one.
                TestGame.Start(fresh: false);
                TestGame.Screen<FighterManagementHud>();
            }
            finally
            {
                PlayGamesPlatform.TestSignOut();
            }
            // The id is still the one from the first save, which shows the sign-in reused that
            // account and did not make a new one.
            Assert.Equal(id, GameState.User.Id);
            Assert.Equal(name, GameState.User.Name);
            Assert.True(GameState.User.Network.LoggedIn);
        }

        [Fact]
        public void ANewGoogleSignInIsMergedIntoTheAccountOfTheUsernameWithItsAnswer()
        {
            // An account made before, on another sign-in, with a security question.
            StartOnNewDevice();
            string name = NewName();
            bool created = false;
            MonoSingleton<Kimura>.Instance.CreateAccount(name, string.Empty, "old".HashToMD5(), "lcd3", "Leeds".HashToMD5(), () => created = true, null);
            Assert.True(TestGame.RunUntil(() => created), "not created");
            // The account takes the current guest's id, so the id is read here, before the second
            // start replaces the guest with a new one.
            string accountId = GameState.User.Id;

            // This is a second device with a new guest id, so the merge must bring back accountId
            // for the final assert to pass.
            TitleHud title = StartOnNewDevice();
            PlayGamesPlatform.TestSignIn("g" + name, "Player", name + "@gmail.example");
            try
            {
                // No account has this sign-in: the player gives the username, and it is theirs.
                Transform dialog = GiveUsername(title, name);
                var username = dialog.FindComponent<UsernameStatePanel>("Username");
                // The Found step means the server reports the name as taken. OnBtnIsMe claims it,
                // and the question panel is already active right after, with no wait.
                Assert.True(TestGame.RunUntil(() => username.transform.Find("Found").gameObject.activeSelf), "username not found");
                username.OnBtnIsMe(Tap(username, "Found/BtnIsMe"));

                // A wrong answer to the account's question is turned down and asked again.
                var question = dialog.FindComponent<LoginQuestionPanel>("Question");
                Assert.True(question.gameObject.activeSelf);
                // The question shown is the one stored with the account, lcd3, and not one the
                // player picks.
                Assert.Equal("lcd3", question.ChosenQuestion);
                var answer = question.transform.FindComponent<InputField>("BtnAnswer/Input");
                answer.text = "York";
                question.OnEndEdit();
                question.OnBtnContinue(Tap(question, "BtnContinue"));
                var merging = dialog.FindComponent<LoginCreatePanel>("Creating");
                // The merge runs on the Creating panel. TxtFail is waited on until it is not
                // empty, which marks that the server has answered.
                Assert.True(TestGame.RunUntil(() => merging.transform.FindComponent<Text>("TxtFail").text != string.Empty), "no answer to the merge");
                Assert.Equal("The password or answer is wrong.", merging.transform.FindComponent<Text>("TxtFail").text);
                // After the failure the dialog returns to the question panel, and the same input
                // field is reused for the second answer.
                Assert.True(TestGame.RunUntil(() => question.gameObject.activeSelf), "not asked again");

                answer.text = "Leeds";
                question.OnEndEdit();
                question.OnBtnContinue(Tap(question, "BtnContinue"));
                TestGame.Screen<FighterCreationHud>();
            }
            finally
            {
                PlayGamesPlatform.TestSignOut();
            }
            // The id of the first account, and not the new guest's, shows that the sign-in was
            // merged into it.
            Assert.Equal(accountId, GameState.User.Id);
            Assert.Equal(name, GameState.User.Name);
            Assert.True(GameState.User.Network.LoggedIn);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ThePinScreenTurnsDownAWrongPinAndTheRightOneStartsTheGame()
        {
            // MMAF_PIN holds the PIN the screen checks against here. Because it is process-wide,
            // it is cleared again in finally.
            Environment.SetEnvironmentVariable("MMAF_PIN", "2468");
            try
            {
                // The PIN scene, first in a build that is kept behind a PIN.
                FirstScene.Build("AuthenticateHud");
                var pin = GameObject.Find("AuthenticateHud").GetComponent<AuthenticateHud>();
                var message = pin.transform.FindComponent<Text>("TxtMessage");
                TestGame.Wait(0.1);

                foreach (int digit in new[] { 1, 3, 5, 7 })
                {
                    pin.OnNumberSelected(digit);
                }
                pin.OnBtnConfirm();
                // Confirming hides the number pad while the PIN is checked; it comes back together
                // with the Wrong PIN message.
                Assert.False(pin.transform.Find("Numbers").gameObject.activeSelf);
                Assert.True(TestGame.RunUntil(() => message.text != string.Empty), "no answer to the PIN");
                Assert.Equal("Wrong PIN", message.text);
                Assert.True(pin.transform.Find("Numbers").gameObject.activeSelf);
                Assert.Equal("AuthenticateHud", SceneManager.GetActiveScene().name);

                foreach (int digit in new[] { 2, 4, 6, 9 })
                {
                    pin.OnNumberSelected(digit);
                }
                // A worked trace: 2, 4, 6 and 9 are entered, the backspace drops the 9, and the 8
                // completes 2468, the value set in MMAF_PIN.
                pin.OnBtnBackspace();
                pin.OnNumberSelected(8);
                pin.OnBtnConfirm();
                // The message text is added to the failure, so whatever the screen reported shows
                // in the test output if the start scene never loads.
                Assert.True(TestGame.RunUntil(() => SceneManager.GetActiveScene().name == FirstScene.StartScene), "the start did not load: " + message.text);
                TestGame.Screen<StartHud>();
                // The title screen follows the start screen, and the test allows it up to 60
                // seconds.
                TestGame.Screen<TitleHud>(60);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MMAF_PIN", null);
            }
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void AnAccountCreatedLogsInAndItsCallsComeBackWithWhatWasSent()
        {
            StartOnNewDevice();
            Kimura kimura = MonoSingleton<Kimura>.Instance;
            string name = NewName();
            string failed = null;
            // One failure action records Kimura.Message for every call, so the first failure's
            // text is kept and each wait also ends on a failure.
            Action fail = () => failed = Kimura.Message;

            bool created = false;
            kimura.CreateAccount(name, name + "@mail.example", "secret", "lcd2", "answer", () => created = true, fail);
            Assert.True(TestGame.RunUntil(() => created || failed != null), "no answer to create");
            Assert.Null(failed);

            UserProfile downloaded = null;
            // Login takes two failure callbacks and both get fail here.
            // AWrongPasswordFailsTheLogin tells them apart: a wrong password reaches the second.
            kimura.Login(name, "secret", user => downloaded = user, fail, fail);
            Assert.True(TestGame.RunUntil(() => downloaded != null || failed != null), "no answer to login");
            Assert.Null(failed);
            Assert.Equal(GameState.User.Id, downloaded.Id);
            Assert.Equal(name, downloaded.Name);
            bool checkedIn = false;
            // LoggedIn is checked after CheckLogin, which is handed the downloaded profile, and
            // not after Login alone.
            kimura.CheckLogin(downloaded, () => checkedIn = true, fail);
            Assert.True(TestGame.RunUntil(() => checkedIn || failed != null), "login not completed");
            Assert.True(GameState.User.Network.LoggedIn);

            // Saved, then changed only here: getting the user data back brings the saved state.
            GameState.User.Inventory.Add("saved-item");
            bool updated = false;
            kimura.UpdateUser(() => updated = true, fail);
            Assert.True(TestGame.RunUntil(() => updated || failed != null), "no answer to update");
            // A worked case: saved-item reached the server through UpdateUser, but unsaved-item
            // was added only locally. The load below replaces the local inventory with the saved
            // one, so only the first item remains.
            GameState.User.Inventory.Add("unsaved-item");
            bool gotten = false;
            kimura.GetUserSelf(() => gotten = true, fail);
            Assert.True(TestGame.RunUntil(() => gotten || failed != null), "no answer to get user");
            Assert.Null(failed);
            Assert.Contains("saved-item", GameState.User.Inventory);
            Assert.DoesNotContain("unsaved-item", GameState.User.Inventory);

            string question = null, id = null;
            kimura.CheckUsername(name, (q, i) => { question = q; id = i; }, fail, fail);
            Assert.True(TestGame.RunUntil(() => id != null || failed != null), "no answer to the username check");
            Assert.Equal("lcd2", question);
            Assert.Equal(GameState.User.Id, id);

            // A message posted to the player comes back in the poll.
            kimura.PostMessage(GameState.User.Id, new FriendMessage("sender-id", "Sender", GameState.User.Id, FriendRequestState.Request));
            // The message comes back through a background poll and not as an answer to
            // PostMessage, so the wait allows 15 seconds.
            Assert.True(TestGame.RunUntil(() => kimura.MessageStack.Count > 0, 15), "no message polled");
            var message = (FriendMessage)kimura.MessageStack[0];
            Assert.Equal("Sender", message.Username);
            Assert.Equal(FriendRequestState.Request, message.MessageState);

            bool posted = false;
            kimura.ForceLeaderboardScore(GameState.User, 25, () => posted = true, fail);
            Assert.True(TestGame.RunUntil(() => posted || failed != null), "no answer to the score");
            Assert.Null(failed);
            // The score of 25 also shows in the local user's leaderboard points once the call
            // answers.
            Assert.Equal(25, GameState.User.Leaderboard.Points);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ADeviceThatGoesOfflineLosesItsConnectionQuietlyAndFindsItAgain()
        {
            Player p = NewPlayer();
            Create(p);
            Server server = CanvasSingleton<Server>.Instance;
            Assert.True(server.HasConnection);

            // The network goes: nothing answers. The background poll and the connection check,
            // with its retries, find no server and show the player no error dialog.
            GoOffline(16);
            Assert.Null(CanvasSingleton<Dialogger>.Instance.ActiveDialog);

            // The network is back, and the next check finds it.
            Assert.True(TestGame.RunUntil(() => server.HasConnection, 20), "the connection was not found again");
            Assert.Null(CanvasSingleton<Dialogger>.Instance.ActiveDialog);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ASaveStillOnItsWayKeepsTheServerLockedWhenTheMessagePollComesBack()
        {
            Player p = NewPlayer();
            Create(p);
            Kimura kimura = MonoSingleton<Kimura>.Instance;

            // The save goes to a server that is slow to answer, and holds the lock while it is out.
            var slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start();
            string host = Environment.GetEnvironmentVariable("MMAF_HOST");
            try
            {
                // MMAF_HOST points at the silent listener only for the UpdateUser call, so the
                // save waits there while the later calls reach the usual server. The finally block
                // restores it too, in case of an exception.
                Environment.SetEnvironmentVariable("MMAF_HOST", "127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port);
                kimura.UpdateUser(null, null);
                Environment.SetEnvironmentVariable("MMAF_HOST", host);

                // A message posted to the player meanwhile comes back in the background poll; both
                // calls ignore the lock. A load asked for then is turned down at once, as the save
                // still holds the lock.
                kimura.PostMessage(p.Id, new FriendMessage("sender-id", "Sender", p.Id, FriendRequestState.Request));
                Assert.True(TestGame.RunUntil(() => kimura.MessageStack.Count > 0, 15), "no message polled");
                string outcome = null;
                kimura.GetUserSelf(() => outcome = "sent", () => outcome = "turned down");
                Assert.True(TestGame.RunUntil(() => outcome != null), "no answer to the load");
                // The load was turned down without waiting on any server, which shows that the
                // lock taken by the save is still held.
                Assert.Equal("turned down", outcome);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MMAF_HOST", host);
                // Stopping the listener closes it and releases the port once the test is over.
                slow.Stop();
            }
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void AWrongPasswordFailsTheLogin()
        {
            StartOnNewDevice();
            Kimura kimura = MonoSingleton<Kimura>.Instance;
            string name = NewName();
            bool created = false;
            kimura.CreateAccount(name, string.Empty, "secret", "lcd1", "answer", () => created = true, null);
            Assert.True(TestGame.RunUntil(() => created), "not created");

            string outcome = null;
            // The three callbacks are told apart by the outcome string. A known name with a wrong
            // password must reach the third and not the second.
            kimura.Login(name, "wrong", user => outcome = "logged in", () => outcome = "not found", () => outcome = "failed");
            Assert.True(TestGame.RunUntil(() => outcome != null), "no answer to login");
            Assert.Equal("failed", outcome);
            // A failed login leaves the user marked as logged out.
            Assert.False(GameState.User.Network.LoggedIn);
        }
    }
}
