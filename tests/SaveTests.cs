// The save: the user and their fighters as GameState writes them (ISerialisable) and reads them
// back (IDeserialisable), kept on the device and on the server.
using System;
using System.Collections.Generic;
using Node = System.Text.Json.Nodes.JsonNode;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;
using Xunit;

namespace Mmaf.Tests
{
    public class SaveTests
    {
        /// <summary>Gives the started game's new user a fighter, made as the tutorial's creation screen makes it.</summary>
        private static FighterProfile AddFighter()
        {
            // The fighter is built from the first preset with boxing and wrestling, then goes
            // through the same creation steps as the screen.
            var fighter = new FighterProfile(Singleton<Data>.Instance.Fighter.PresetFighters[0]);
            fighter.State.SetDisciplines(new List<Discipline> { Discipline.Boxing, Discipline.Wrestling });
            FighterCreationHud.InitialiseFighter(fighter);
            FighterCreationHud.InitialiseDisciplines(fighter);
            FighterCreationHud.AddFighter(fighter);
            // The first quests are added as they are for a new user, so that they are part of the
            // save.
            GameState.User.Quests.AddFirsts(GameState.User);
            return fighter;
        }

        private static void AssertSameJson(string expected, string actual)
        {
            // The strings are parsed and compared as JSON values, so whitespace does not matter.
            // Both texts are printed when they differ.
            Assert.True(Node.DeepEquals(Node.Parse(expected), Node.Parse(actual)), "expected\n" + expected + "\nactual\n" + actual);
        }

        [Fact]
        public void ANewUsersFighterIsLoadedBackAsItWasSaved()
        {
            TestGame.Start();
            FighterProfile fighter = AddFighter();
            string save = MonoSingleton<GameState>.Instance.Serialise().ToString();

            // Read back through the game's deserialisation, then written again: the same save.
            AssertSameJson(save, GameState.SerialiseUser(GameState.DeserialiseUser(save.ParseJson())).ToString());

            // The next start loads it.
            TestGame.Start(save: save);
            FighterProfile loaded = Assert.Single(GameState.User.Fighters);
            // The only fighter loaded must also be the active fighter.
            Assert.Same(loaded, GameState.Fighter);
            Assert.Equal(fighter.Id, loaded.Id);
            Assert.Equal(fighter.Name, loaded.Name);
            AssertSameJson(fighter.ToJson().ToString(), loaded.ToJson().ToString());
            // A save loaded unchanged must not be flagged as cheated.
            Assert.False(GameState.Cheated);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void TheServersAnswerMakesTheProfileThatWasSent()
        {
            TestGame.Start();
            AddFighter();
            string name = "S" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string outcome = null;
            // The account is made after the fighter is added, so the fighter is part of what the
            // server keeps.
            MonoSingleton<Kimura>.Instance.CreateAccount(name, name + "@mail.example", "secret", "lcd1", "answer", () => outcome = "created", () => outcome = Kimura.Message);
            Assert.True(TestGame.RunUntil(() => outcome != null), "no answer to create");
            Assert.Equal("created", outcome);
            string sent = MonoSingleton<GameState>.Instance.Serialise().ToString();

            JsonObject answer = null;
            // The "data" field of the login response's text is parsed, and that is what
            // DeserialiseUser receives.
            CanvasSingleton<Server>.Instance.Login(name, "secret", response => answer = response.DataAsText.ParseJson()["data"], () => outcome = "failed");
            Assert.True(TestGame.RunUntil(() => answer != null || outcome == "failed"), "no answer to login");
            UserProfile user = GameState.DeserialiseUser(answer);

            Assert.Equal(GameState.User.Id, user.Id);
            Assert.Equal(name, user.Name);
            // The profile made from the server's answer must write the same JSON as the save that
            // was sent.
            AssertSameJson(sent, GameState.SerialiseUser(user).ToString());
            Assert.Equal("", TestGame.Exceptions);
        }
    }
}
