using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using LanbeTia.Unity.Json;

public class GameState : Singleton<GameState>, ISerialisable, IDeserialisable
{
	public const string CachePassword = "Password";

	public const string CacheMusicOption = "Music";
	public const string CacheSFXOption = "SFX";

	private UserProfile m_User;

	private static readonly List<Discipline> DefaultDisciplines = new List<Discipline>() { Discipline.Basic, Discipline.MuayThai, Discipline.JuJitsu };

	public static readonly List<string> DefaultEquipment = new List<string>() { "eqp108", "eqp939" };

	public static bool AttemptedLoad = false;

	public static bool Cheated 
	{
		get;
		set;
	}

	public static FighterProfile Fighter {
		get {
			return Instance.m_User.ActiveFighter;
		}
	}

	public static UserProfile User {
		get {
			return Instance.m_User;
		}
	}

	public void Initialise()
	{
		// A stored 1 mutes music; a missing key counts as 0, so audio plays by default.
		int musicOption = PlayerPrefs.GetInt(CacheMusicOption, 0);
		PrefabSingleton<Audio>.Instance.SetMute(Audio.Type.Music, musicOption == 1 ? true : false);

		int sfxOption = PlayerPrefs.GetInt(CacheSFXOption, 0);
		// One SFX setting mutes commentary, ambiance, voice and effects together.
		bool sfxOn = sfxOption == 1 ? true : false;

		PrefabSingleton<Audio>.Instance.SetMute(Audio.Type.Commentary, sfxOn);
		PrefabSingleton<Audio>.Instance.SetMute(Audio.Type.Ambiance, sfxOn);
		PrefabSingleton<Audio>.Instance.SetMute(Audio.Type.Voice, sfxOn);
		PrefabSingleton<Audio>.Instance.SetMute(Audio.Type.SFX, sfxOn);

		string data = PlayerPrefs.GetString(SaveState.User.ToString());
		// There's no data, thus no previously started game
		if (data == string.Empty) {
			this.m_User = new UserProfile();
			this.m_User.Initialise(SystemInfo.deviceUniqueIdentifier, "Guest", false);
			BugsnagWrapper.SetUserId(m_User.Id);

			this.m_User.Achievements.Initialise();
			Data.Instance.Achievements.SendAchievements();

			// SaveToCache does nothing until AttemptedLoad is true and a user exists.
			SaveToCache();

			// Setting this after the save means the new profile is not written here.
			AttemptedLoad = true;
		} else {
			this.Load();
			// Set after Load so fighter hash checks run while loading, and saves made during
			// loading are skipped.
			AttemptedLoad = true;

			this.m_User.Achievements.Initialise();
			Data.Instance.Achievements.SendAchievements();
		}
	}

	// For now, will polish and add a page when ready
	public void MakeFighter()
	{
		FighterProfile fighter = new FighterProfile();

		// This id holds "fighter", so FighterState.Deserialise will swap it for a GUID the next
		// time it loads.
		fighter.State.Id = "fighter1"; // Temp

		// A random team
		Team team = Data.Instance.Teams.AllTeams.GetRandom();
		fighter.Team.SetTeam(team);

		// A random nickname
		FighterNickname nickname = Data.Instance.Fighter.AllNicknames.GetRandom();
		fighter.Nickname.SetCurrent(nickname);

		// Gives the fighter a welcome message and increases QOL
		MessageState welcome = MessageFactory.Welcome();
		fighter.Messages.AddMessage(welcome, false);

		// Gets the Disciplines for the new character. m_Details
		DefaultDisciplines.ForEach(discipline => {
			fighter.Skills.AddSkills(Data.Instance.Skills.GetSkills(discipline));
		});

		// Equips the default items
		DefaultEquipment.ForEach(id => {
			fighter.Customisation.EquipItem(Data.Instance.Stock.GetEquipmentVariant(id));
		});
		DefaultEquipment.ForEach(id => {
			fighter.Inventory.OwnEquipment(id);
		});

		// Adds the Fighter to the user
		this.m_User.AddFighter(fighter);
	}

	public static void SaveToCache()
	{
		// Nothing is written before the first load attempt, so a partly loaded state never
		// overwrites the stored save.
		if (GameState.AttemptedLoad && User != null) {
			JsonObject obj = GameState.Instance.Serialise();
			string value = obj.ToString();
			PlayerPrefs.SetString(SaveState.User.ToString(), value);
			PlayerPrefs.Save();
		}
	}

	public static void SaveToServer(Action callback = null)
	{
		// Allows sending of states
		if (Kimura.AllowSend)
		{
			// Sends the details
			Kimura.Instance.UpdateUser
			(() => {
				if (Kimura.AllowLogs) {
					Debug.Log("Updated User!\n");
				}

				// Sends a callback
				callback.AttemptInvoke();
			},
			() => {
				// The failure path turns input back on and runs the callback only once the dialog
				// is closed.
				MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
				// There was an error sending the user state to the server
				Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
				dialog.SetTitle("save-user-fail", "save-user-fail");

				dialog.SetText("server-save-user-fail", Kimura.Message);
				dialog.SetBtnPrimaryText("save-user-fail-close");
				dialog.BtnPrimary += () => {
					PrefabSingleton<Dialogger>.Instance.DestroyDialog();
					
					// If we have no connection, will invoke a callback here
					callback.AttemptInvoke();
				};
			});
		} else {
			// If we have no connection, will invoke a callback here
			callback.AttemptInvoke();
		}
	}

	#region Serialise

	private void Load()
	{
		string data = PlayerPrefs.GetString(SaveState.User.ToString());

		// Internal conversion
		JsonObject json = UnityJsonExtensions.ParseJson(data);
		// The current format keeps "user" and "fighters" in one entry; anything else is read as
		// the older per-fighter layout.
		if (json.Contains("user") && json.Contains("fighters")) {

			this.Deserialise(json);
		} else {

			// Loads the user data and all of the possible fighters
			OldLoadUser();
			OldLoadFighters();

			// The old layout stores no active id, so the default pick is used.
			User.SetActiveFighter();
		}
	}

	// OLD
	private static void OldLoadUser()
	{
		string data = PlayerPrefs.GetString(SaveState.User.ToString());

		// Converts the user and sets it in the singleton
		UserProfile user = UnityJsonExtensions.To<UserProfile>(UnityJsonExtensions.ParseJson(data));
		Instance.SetProfile(user);
	}

	// OLD
	private static void OldLoadFighters()
	{
		for (int i = 0; i < GameState.User.FighterIds.Count; i++) {

			OldLoadFighter(i);
		}
	}

	// OLD
	private static void OldLoadFighter(int index)
	{
		FighterProfile fighter = new FighterProfile();

		// Old saves keep each fighter part under "index-key" for every SaveState except User.
		List<SaveState> keys = Utilities.GetValues<SaveState>();
		// Removes the user state save state.
		keys.Remove(SaveState.User);

		for (int i = 0; i < keys.Count; i++) {

			// Gets the data
			string data = PlayerPrefs.GetString(index + "-" + keys[i].ToString());
			if (data != string.Empty) {
				// Old child, pass without coin, animationControl and customisation
				JsonObject json = UnityJsonExtensions.ParseJson(data);

				// Converts and sets
				fighter.Deserialise(json);
			}
		}

		// Sets the user to the fighter
		fighter.SetUser(User);
		User.AddLoadedFighter(fighter);
	}

	public void SetProfile(UserProfile profile)
	{
		this.m_User = profile;
	}

	public static void SetMusicState(bool state)
	{
		if (!state) {
			PlayerPrefs.SetInt(CacheMusicOption, 0);
		} else {
			PlayerPrefs.SetInt(CacheMusicOption, 1);
		}

		PlayerPrefs.Save();
	}

	public static void SetSFXState(bool state)
	{
		if (!state) {
			PlayerPrefs.SetInt(CacheSFXOption, 0);
		} else {
			PlayerPrefs.SetInt(CacheSFXOption, 1);
		}

		PlayerPrefs.Save();
	}

	public JsonObject Serialise()
	{
		var dict = new Dictionary<string, JsonObject>();
		dict.Add("user", this.m_User.ToJson());
		dict.Add("fighters", this.m_User.Fighters.ToJson());

		return dict.ToJson();
	}

	public void Deserialise(JsonObject json)
	{
		// User
		this.m_User = json["user"].To<UserProfile>();

		// Fighters
		this.m_User.DeserialiseFighters(json["fighters"]);

		// Sets up the active Fighter
		this.m_User.SetActiveFighter(this.m_User.ActiveId);

		// Completes any incomplete Rewards
		this.m_User.Tutorial.ResetProgress(m_User);
		// Training rewards that are unlocked but not completed are finished and awarded during
		// load.
		for (int i = 0; i < this.m_User.Fighters.Count; i++) {
			foreach (TrainingReward reward in this.m_User.Fighters[i].Training.RewardConversion)
			{
				if (!reward.IsLocked()) {
					this.m_User.Fighters[i].Training.CompleteNode(reward.Id);
					reward.Reward.Award();
				}
			}
		}
	}

	#endregion
}
