// The start and loading, with the save kept in PlayerPrefs.
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using Xunit;

namespace Mmaf.Tests
{
    /// <summary>
    /// Starts the game through TestGame and checks the user it loads. A fresh start must log no
    /// error and count one play session. A second start with fresh false must reload the previous
    /// save and count two. Error logs are collected only around the start and wait, and the handler
    /// is removed in finally so it never outlives the test.
    /// </summary>
    public class StartTests
    {
        // A user whose tutorial is complete: only such a user is cached.
        private const string Save = "{\"user\":{\"id\":\"seed-user\",\"username\":\"Seeder\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true}},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"seed-user\",\"loc\":\"loc1\",\"di\":[2]}}}]}";

        [Fact]
        public void StartLoadsTheGameAndOpensTheTitleScreenLoggingNoError()
        {
            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) =>
            {
                // Only errors are collected, so warnings and plain logs pass.
                if (type == LogType.Error) errors.Add(text);
            };
            Application.logMessageReceived += log;
            try
            {
                TestGame.Start();
                TestGame.Wait(1);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }

            Assert.Empty(errors);
            Assert.Equal("", TestGame.Exceptions);
            Assert.NotNull(GameState.User);
            Assert.Equal(1, GameState.User.FirstTime.PlaySessions);
        }

        [Fact]
        public void ASecondStartFindsTheFirstOnesSave()
        {
            // Seeds the stored save with the user whose tutorial is complete.
            TestGame.Start(save: Save);
            Assert.Equal("Seeder", GameState.User.Name);
            Assert.Equal(1, GameState.User.FirstTime.PlaySessions);
            TestGame.Wait(0.5);

            // With fresh false the stored save is kept, so the first start's user is read back.
            TestGame.Start(fresh: false);

            Assert.Equal("seed-user", GameState.User.Id);
            // The count rises from 1 to 2, which shows the existing user was loaded rather than a
            // new one.
            Assert.Equal(2, GameState.User.FirstTime.PlaySessions);
            Assert.Equal("", TestGame.Exceptions);
        }
    }
}
