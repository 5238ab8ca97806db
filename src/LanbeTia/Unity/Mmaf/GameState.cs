namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;


    using LanbeTia.Unity.Json;

    using UnityEngine;

    /// <summary>
    /// Main class for handling game state. This class handles the loading and saving of all save states.
    /// </summary>
    public class GameState : MonoSingleton<GameState>
    {
        /// <summary>
        /// Whether a reward claim has been attempted.
        /// </summary>
        public static bool AttemptedReward;

        /// <summary>
        /// Whether it's tried to load.
        /// </summary>
        public static bool AttemptedLoad;

        /// <summary>
        /// Whether it's attempting to save state to cache.
        /// </summary>
        private bool m_AttemptingSave;

        /// <summary>
        /// The current user profile.
        /// </summary>
        private UserProfile m_User;

        /// <summary>
        /// Gets currently active fighter.
        /// </summary>
        public static FighterProfile Fighter
        {
            get { return Instance.m_User.ActiveFighter; }
        }

        /// <summary>
        /// Gets the current loaded user.
        /// </summary>
        public static UserProfile User
        {
            get { return Instance.m_User; }
        }

        /// <summary>
        /// Gets whether the user appears to have tampered with their save data.
        /// </summary>
        public static bool Cheated { get; set; }

        /// <summary>
        /// Initialises the game state and loads.
        /// </summary>
        public void Initialise()
        {
            Prefs.LoadFromPrefs();
            Config.LoadFromPrefs();
            string userState = PlayerPrefs.GetString(SaveStateType.User.ToString());
            // With no saved user, a guest profile keyed to this device is created.
            if (string.IsNullOrEmpty(userState))
            {
                var user = new UserProfile();
                user.Initialise(Device.DeviceId, "Guest");
                SetUser(user);
            }
            else
            {
                JsonObject json = userState.ParseJson();
                // The new format stores "user" and "fighters" together. Anything else is read as
                // the older layout, with separate keys for each fighter.
                if (json.Contains("user") && json.Contains("fighters"))
                {
                    SetUser(DeserialiseUser(json));
                }
                else
                {
                    SetUser(OldLoad());
                }
            }

            m_User.Achievements.Initialise();
            Singleton<Data>.Instance.Achievements.SendAchievements();

            SaveToCache();
            // This is set after the first cache save has been scheduled. Until it is set,
            // SaveToCache does nothing and hash checks still apply.
            AttemptedLoad = true;
        }

        /// <summary>
        /// Sets the user profile.
        /// </summary>
        /// <param name="user">
        /// The user to set.
        /// </param>
        public void SetUser(UserProfile user)
        {
            m_User = user;

            Debugger.SetUserId(user.Id, user.Name);
        }

        /// <summary>
        /// Serialises the current user state and fighter states.
        /// </summary>
        /// <returns>
        /// Returns serialised <see cref="JsonObject"/> of this user's state.
        /// </returns>
        public JsonObject Serialise()
        {
            return SerialiseUser(m_User);
        }

        /// <summary>
        /// Serialises a specified user.
        /// </summary>
        /// <param name="profile">
        /// The profile to serialise.
        /// </param>
        /// <returns>
        /// Returns serialised <see cref="JsonObject"/> of the user's state.
        /// </returns>
        public static JsonObject SerialiseUser(UserProfile profile)
        {
            return new Dictionary<string, JsonObject>
                {
                    { "user", profile.ToJson() }, 
                    { "fighters", profile.Fighters.ToJson() }
                }.ToJson();
        }

        /// <summary>
        /// Deserialises a user state from serialised <see cref="JsonObject"/>.
        /// </summary>
        /// <param name="json">
        /// The json to deserialise.
        /// </param>
        /// <returns>
        /// Returns a user profile from the passed in json.
        /// </returns>
        public static UserProfile DeserialiseUser(JsonObject json)
        {
            UserProfile user = json["user"].To<UserProfile>();
            // Fighters are deserialised before OnDeserialised, so the per-state hooks can see
            // every fighter, for example when summing the old soft values.
            user.DeserialiseFighters(json["fighters"]);
            user.OnDeserialised();
            Debugger.SetUserId(user.Id, user.Name);

            return user;
        }

        /// <summary>
        /// The old load to load t1 training and below.
        /// </summary>
        private static UserProfile OldLoad()
        {
            string userState = PlayerPrefs.GetString(SaveStateType.User.ToString());
            var user = userState.ParseJson().To<UserProfile>();

            for (int i = 0; i < user.FighterIdCount; i++)
            {
                var newFighter = new FighterProfile();
                List<SaveStateType> types = Utilities.GetValues<SaveStateType>();
                types.Remove(SaveStateType.User);
                for (int j = 0; j < types.Count; j++)
                {
                    // The older layout keyed each state as "<fighter index>-<state type>". Types
                    // with no stored string are skipped.
                    string state = PlayerPrefs.GetString(i + "-" + types[j]);
                    if (!string.IsNullOrEmpty(state))
                    {
                        newFighter.Deserialise(state.ParseJson());
                    }
                }

                user.AddLoadedFighter(newFighter);
            }

            // A null argument is passed here instead of a fighter.
            user.SetActiveFighter(null);
            user.OnDeserialised();

            return user;
        }

        /// <summary>
        /// Serialises the current profile and saves it to cache.
        /// </summary>
        public static void SaveToCache(bool forceSave = false)
        {
            // Saves are skipped until loading finishes, and while a save is already queued for end
            // of frame, so several calls in one frame produce a single write.
            if (User != null && AttemptedLoad && !Instance.m_AttemptingSave)
            {
                // Nothing is cached during the tutorial unless forceSave is set.
                if (TutorialManager.Instance.IsComplete() || forceSave)
                {
                    Instance.m_AttemptingSave = true;
                    Instance.WaitForEndOfFrame(
                        () =>
                            {
                                string save = Instance.Serialise().ToString();
                                PlayerPrefs.SetString(SaveStateType.User.ToString(), save);
                                PlayerPrefs.Save();
                                Instance.m_AttemptingSave = false;
                                // This stops every coroutine on the GameState object, not only the
                                // save.
                                Instance.StopAllCoroutines();
                            });
                }
            }
        }

        /// <summary>
        /// Save current save state to server.
        /// </summary>
        /// <param name="callback">
        /// The callback to invoke after <see cref="Kimura"/> has finished sending the save data.
        /// </param>
        public static void SaveToServer(Action callback = null)
        {
            // When sending isn't allowed, the callback still runs, so callers continue without a
            // server save.
            if (Kimura.AllowSend)
            {
                MonoSingleton<Kimura>.Instance.UpdateUser(
                    callback, 
                    () =>
                        {
                            ButtonManager.Instance.ToggleInput(true);
                            var dialog = CanvasSingleton<Dialogger>.Instance.Info();
                            dialog.SetTitle("save-user-fail");
                            dialog.SetText("server-save-user-fail", Kimura.Message);
                            dialog.SetBtnPrimaryText("save-user-fail-close");
                            dialog.BtnPrimary += () =>
                                {
                                    CanvasSingleton<Dialogger>.Instance.DestroyDialog();
                                    // The callback also runs after a failure, but only once the
                                    // player closes the dialog.
                                    callback.AttemptInvoke();
                                };
                        });
            }
            else
            {
                callback.AttemptInvoke();
            }
        }
    }
}
