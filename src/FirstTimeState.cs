using LanbeTia.Unity.Json;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class FirstTimeState : ISerialisable, IDeserialisable
{
	// The amount of times this user has had a session
	public int PlaySessions { get; set; }

	// Have entered combat screens
	private bool m_CombatSelectScreen;

	// Have sent or read a message
	private bool m_MessageScreen;

	// Have visited skill tree
	private bool m_SkillScreen;

	// Have visited the leaderboard
	private bool m_LeaderboardScreen;

	// Have visited shop page
	private bool m_ShopScreen;

	// Have visited grid page
	private bool m_TournamentGridScreen;

	// Have visited map page
	private bool m_TournamentMapScreen;

	// Have shared with the community
	private bool m_ShareReward;

	// Have left a review
	private bool m_LeftReview;

	// Have acquired free energy
	private bool m_FreeEnergy;

	// Have entered create fighter screen
	private bool m_CreateFighterScreen;

	// Play sessions counted when the review was asked
	private int m_ReviewSessions;

	// Other first time flags that are finished
	private List<FirstTime> m_Finished;

	// Sale packs seen and bought
	private List<string> m_SeenSalePacks;
	private List<string> m_BoughtSalePacks;

	// Equipment layers the user has been warned cannot be left empty
	private List<EquipmentLayer> m_UnequipWarned;

	public FirstTimeState()
	{
		// Screens
		m_CreateFighterScreen = false; 
		m_CombatSelectScreen = false;
		m_MessageScreen = false;
		m_SkillScreen = false;
		m_LeaderboardScreen = false;
		m_ShopScreen = false;
		m_TournamentGridScreen = false;
		m_TournamentMapScreen = false;

		// Rewards
		m_ShareReward = false;
		m_LeftReview = false;
		m_FreeEnergy = false;

		m_Finished = new List<FirstTime>();
		m_SeenSalePacks = new List<string>();
		m_BoughtSalePacks = new List<string>();
		m_UnequipWarned = new List<EquipmentLayer>();
	}

	public bool HadShareReward
	{
		get { return m_ShareReward; }
	}

	public bool HadFreeEnergy
	{
		get { return m_FreeEnergy; }
	}

	public bool HasLeftReview
	{
		get { return m_LeftReview; }
	}

	public int SessionsSinceReview
	{
		get { return PlaySessions - m_ReviewSessions; }
	}

	public bool Has(FirstTime flag)
	{
		if (flag == FirstTime.ReviewAsked) return m_LeftReview;
		if (flag == FirstTime.FreeEnergy) return m_FreeEnergy;
		return m_Finished.Contains(flag);
	}

	public void Finish(FirstTime flag)
	{
		if (flag == FirstTime.FreeEnergy) {
			FinishFreeEnergy();
			return;
		}
		if (!m_Finished.Contains(flag)) {
			m_Finished.Add(flag);
		}
		Save();
	}

	public void SeenSalePack(string id)
	{
		if (!m_SeenSalePacks.Contains(id)) {
			m_SeenSalePacks.Add(id);
			Save();
		}
	}

	public void BoughtSalePack(string id)
	{
		if (!m_BoughtSalePacks.Contains(id)) {
			m_BoughtSalePacks.Add(id);
			Save();
		}
	}

	public bool HasBoughtSalePack(string id)
	{
		return m_BoughtSalePacks.Contains(id);
	}

	/// <summary>
	/// True the first time for each layer only; the layer is then marked warned and saved.
	/// </summary>
	public bool WarnAboutUnequipping(EquipmentLayer layer)
	{
		if (m_UnequipWarned.Contains(layer)) return false;
		m_UnequipWarned.Add(layer);
		Save();
		return true;
	}

	public void FinishShareReward()
	{
		m_ShareReward = true;
		Save();
	}

	public void FinishFreeEnergy()
	{
		m_FreeEnergy = true;
		Save();
	}

	public void FinishLeftReview()
	{
		m_LeftReview = true;
		m_ReviewSessions = PlaySessions;
		Save();
	}

	public bool GetScreenState(string screen)
	{
		// Combat Select
		if (screen == typeof(CombatSelectHud).Name) {
			return CheckBool(ref m_CombatSelectScreen);
		}

		// Skill Screen
		if (screen == typeof(SkillHud).Name) {
			return CheckBool(ref m_SkillScreen);
		}

		// Leaderboard
		if (screen == typeof(LeaderboardHud).Name) {
			return CheckBool(ref m_LeaderboardScreen);
		}

		// Shop
		if (screen == typeof(ShopHud).Name) {
			return CheckBool(ref m_ShopScreen);
		}

		// Fighter Creation
		if (screen == typeof(FighterCreationHud).Name) {
			return CheckBool(ref m_CreateFighterScreen);
		}

		// Message Centre
		if (screen == "MessageCentre") {
			return CheckBool(ref m_MessageScreen);
		}

		return true;
	}

	// Checks a boolean and saves the result
	private bool CheckBool(ref bool obj)
	{
		if (!obj) {
			obj = true;
			Save();

			return false;
		}
		return true;
	}

	#region Serialise

	public JsonObject Serialise()
	{
		// Sessions are always written, whatever their value.
		var dict = new Dictionary<string, JsonObject> {
			{"sessions", PlaySessions.ToJson()},
		};

		dict = AddBool(dict, "create", m_CreateFighterScreen);
		dict = AddBool(dict, "fight", m_CombatSelectScreen);
		dict = AddBool(dict, "msg", m_MessageScreen);
		dict = AddBool(dict, "skill", m_SkillScreen);
		dict = AddBool(dict, "lb", m_LeaderboardScreen);
		dict = AddBool(dict, "shop", m_ShopScreen);
		dict = AddBool(dict, "grid", m_TournamentGridScreen);
		dict = AddBool(dict, "map", m_TournamentMapScreen);
		dict = AddBool(dict, "share", m_ShareReward);
		dict = AddBool(dict, "review", m_LeftReview);
		dict = AddBool(dict, "energy", m_FreeEnergy);
		dict.Add("reviewed", m_ReviewSessions.ToJson());
		dict.Add("done", m_Finished.Extract(f => (int)f).ToJson());
		dict.Add("packs-seen", m_SeenSalePacks.ToJson());
		dict.Add("packs-bought", m_BoughtSalePacks.ToJson());
		dict.Add("unequip", m_UnequipWarned.Extract(l => (int)l).ToJson());

		return dict.ToJson();
	}

	/// <summary>
	/// Each key is optional, so older saves that lack newer flags still load.
	/// </summary>
	public void Deserialise(JsonObject json)
	{
		json.Try("create", obj => {
			m_CreateFighterScreen = obj.Boolean;
		});

		json.Try("fight", obj =>  {
			m_CombatSelectScreen = obj.Boolean;
		});

		json.Try("msg", obj => {
			m_MessageScreen = obj.Boolean;
		});

		json.Try("skill", obj => {
			m_SkillScreen = obj.Boolean;
		});

		json.Try("lb", obj => {
			m_LeaderboardScreen = obj.Boolean;
		});

		json.Try("shop", obj => {
			m_ShopScreen = obj.Boolean;
		});

		json.Try("grid", obj => {
			m_TournamentGridScreen = obj.Boolean;
		});

		json.Try("map", obj => {
			m_TournamentMapScreen = obj.Boolean;
		});

		json.Try("share", obj => {
			m_ShareReward = obj.Boolean;
		});

		json.Try("review", obj => {
			m_LeftReview = obj.Boolean;
		});

		json.Try("energy", obj => {
			m_FreeEnergy = obj.Boolean;
		});

		json.Try("sessions", obj => {
			PlaySessions = obj.Int;
		});

		json.Try("reviewed", obj => {
			m_ReviewSessions = obj.Int;
		});

		json.Try("done", obj => {
			m_Finished = obj.ToListEnum<FirstTime>();
		});

		json.Try("packs-seen", obj => {
			m_SeenSalePacks = obj.ToListString();
		});

		json.Try("packs-bought", obj => {
			m_BoughtSalePacks = obj.ToListString();
		});

		json.Try("unequip", obj => {
			m_UnequipWarned = obj.ToListEnum<EquipmentLayer>();
		});
	}

	// Adds a bool to the json object if it is true
	private Dictionary<string, JsonObject> AddBool(Dictionary<string, JsonObject> dict, string key, bool obj)
	{
		// Add the bool
		if (obj) {
			dict.Add(key, obj.ToJson());
		}
		return dict;
	}

	#endregion

	public void Save()
	{
		// Writes the cache only when this object is the current user's first-time state.
		if (GameState.User.FirstTime == this)
		{
			GameState.SaveToCache();
		}
	}
}
