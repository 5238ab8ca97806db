/*
 * Holds one fighter's saved progress: level, experience, wins and losses, health and stamina
 * bonuses, location, disciplines, pending level rewards and the energy cooldown. Each mutator
 * changes a field and then calls Save, which writes the whole game state to the cache only when
 * this instance is the active fighter's state. AddExp feeds CheckPlayerLevelUp, which can gain
 * several levels in a row, while ForceLevel jumps straight to a level and grants that level's
 * health and stamina rewards. Energy refills through a timer named "energy" that is registered
 * only for the active fighter. Serialise and Deserialise round-trip the state through JSON, and a
 * hash of level and experience flags the game as cheated when it does not match.
 */
using System;
using LanbeTia.Unity.Json;
using System.Collections.Generic;

public class FighterState : ISerialisable, IDeserialisable
{
	/// <summary>
	/// Used only by GetHash, where they are mixed with Level and Exp before hashing.
	/// </summary>
	private const int LevelVal = 14;
	private const int ExpVal = 95745;

	/// <summary>
	/// OnEnergyComplete divides elapsed TotalHours by this value, so it is in hours and gives one
	/// energy point every 15 minutes.
	/// </summary>
	private const double EnergyTime = 0.25;

	private const double BaseHealth = 20;

	private List<Discipline> m_Disciplines;

	// The last time the fighter has leveled
	private DateTime m_TimeSinceLevel;

	private string m_Location;

	public FighterState()
	{
		// Id
		this.Id = string.Empty;

		// Location
		this.m_Location = "loc5";
		// The constructor depends on Data.Instance being loaded, because it resolves this default
		// location immediately.
		this.Location = Data.Instance.Teams.GetLocation(m_Location);

		// Stat
		this.Level = 1;
		this.Exp = 0;
		this.Wins = 0;
		this.Losses = 0;

		// These are random placeholders; the FighterInfo constructor replaces them through
		// SetDisciplines.
		this.RandomiseDisciplines();

		// Reward
		this.LevelRewards = new List<int>();

		// Cooldown
		this.EnergyCooldown = null;

		// Server
		this.Index = -1;
		this.m_TimeSinceLevel = DateTime.Now;
		this.OnServer = false;
		this.Debut = DateTime.Now;
	}

	public FighterState(FighterInfo info)
		: this()
	{
		this.Id = info.Id;
		this.Wins = info.Wins;
		this.Losses = info.Losses;
		// The base constructor leaves Level at 1 and Health and Stamina at 0, so ForceLevel grants
		// the rewards of every level above 1 up to info.Level; for example, level 4 grants the
		// rewards of levels 2, 3 and 4.
		this.ForceLevel(info.Level);
		this.SetLocation(info.Location);
		// info.Debut is read as DateTime ticks.
		this.SetDebut(new DateTime(info.Debut));
		this.SetDisciplines(info.Disciplines);
		this.m_TimeSinceLevel = DateTime.Now;
	}

	public UserProfile User { get; private set; }

	public string UserId { get; private set; }

	public string Id { get; set; }

	public int Index { get; private set; }

	public bool OnServer { get; private set; }

	public int Points { get; private set; }

	public int Level { get; private set; }

	public int Exp { get; private set; }

	public int Health { get; private set; }

	public int Stamina { get; private set; }

	public int TotalFights {
		get { return Wins + Losses; }
	}

	public int Losses { get; private set; }

	public int Wins { get; private set; }

	public Location Location { get; private set; }

	public DateTime? Debut { get; private set; }

	public List<Discipline> PrimaryDisciplines {
		get {
			// Cloned
			return m_Disciplines.Clone();
		}
	}

	public Cooldown EnergyCooldown  { get; private set; }

	public List<int> LevelRewards { get; private set; }

	public void SetDebut(DateTime? date)
	{
		this.Debut = date;
	}

	public void Initialise(UserProfile user, bool allowIndex = true)
	{
		// User
		this.UserId = user.Id;
		this.User = user;

		// Server
		if (this.Index == -1 && allowIndex) {
			// -1 marks an unassigned index, so an index is taken from the user only once; if
			// allowIndex is false, the value stays -1.
			this.Index = user.GetNextIndex();
		}
	}

	public void AddExp(int gain)
	{
		// Adds exp
		this.Exp += gain;

		this.Save();
		// The gain is saved first, and CheckPlayerLevelUp saves again for each level gained.
		this.CheckPlayerLevelUp();
	}

	public void Claim(FighterLevel level)
	{
		// Only levels still pending can be claimed, and removing the level afterwards makes any
		// repeat claim do nothing.
		if (this.LevelRewards.Contains(level.Level)) {

			level.Claim();

			// Removes
			this.LevelRewards.Remove(level.Level);
			this.Save();
		}
	}

	public void IncreaseHealth(int amount)
	{
		this.Health += amount;
		this.Save();
	}

	public void IncreaseStamina(int amount)
	{
		this.Stamina += amount;
		this.Save();
	}

	public void AddWin()
	{
		this.Wins += 1;
		this.Save();
	}

	public void AddLoss()
	{
		this.Losses += 1;
		this.Save();
	}

	public void SetWins(int amount)
	{
		// Sets total wins
		this.Wins = amount;
		this.Save();
	}

	public void SetLosses(int amount)
	{
		// Sets total losses
		this.Losses = amount;
		this.Save();
	}

	public void SetLocation(string id)
	{
		this.m_Location = id;
		// Unlike the Location overload below, this overload resolves the id through Data and
		// saves.
		this.Location = Data.Instance.Teams.GetLocation(m_Location);
		this.Save();
	}

	public void SetLocation(Location location)
	{
		// Sets
		this.m_Location = location.Id;
		this.Location = location;
	}

	public void SetDisciplines(List<Discipline> disciplines)
	{
		this.m_Disciplines = disciplines.Clone();
		this.Save();
	}

	public void RandomiseDisciplines()
	{
		// GetRange throws if fewer than two disciplines come back from the shuffle.
		List<Discipline> disciplines = Data.Instance.Training.Disciplines.Extract(d => d.Type);
		this.SetDisciplines(disciplines.Shuffle().GetRange(0, 2));
	}

	private void CheckPlayerLevelUp()
	{
		// Surplus experience carries over and the method calls itself again. For example, at Level
		// 3 with Exp 250, where level 4 needs 100 and level 5 needs 200, the fighter reaches level
		// 4 with 150 and then stops. A null info ends the climb, and experience keeps piling up.
		FighterLevel info = Data.Instance.Fighter.GetLevelInfo(this.Level + 1);

		// Level Check
		if (info != null && Exp >= info.Exp)
		{
			int exp = this.Exp - info.Exp;
			this.Exp = exp;

			this.Level += 1;

			this.m_TimeSinceLevel = DateTime.Now;

			// The new level is queued here until Claim consumes it.
			this.LevelRewards.Add(Level);

			this.Save();
			this.CheckPlayerLevelUp();
		}
	}

	public void StartEnergy()
	{
		// Only the active fighter's state runs the energy timer.
		if (GameState.Fighter == null || GameState.Fighter.State != this) return;

		if (!GameState.Fighter.Energy.IsMax())
		{
			// A cooldown that is already running is left alone, so repeated calls do not restart
			// it.
			if (this.EnergyCooldown == null) {

				this.EnergyCooldown = new Cooldown("energy", EnergyTime, CooldownType.Energy);
				this.Save();

				this.AddEnergyCooldown();
			}
		}
		else
		{
			if (this.EnergyCooldown != null) {
				this.EnergyCooldown = null;
				this.Save();
			}

			MonoSingleton<TimerManager>.Instance.Remove("energy");
		}
	}

	private void OnEnergyComplete(Cooldown cd)
	{
		// The current time
		DateTime now = DateTime.Now;

		// Check time
		TimeSpan span = now - cd.Expire;

		// Catches up on time spent while the timer was overdue. For example, 0.6 hours past Expire
		// gives 2.4, so 3 energy points are added, and the next cooldown is 0.25 - (0.6 % 0.25) =
		// 0.15 hours.
		double hours = span.TotalHours / EnergyTime;

		GameState.Fighter.Energy.Add(1 + (int)hours);
		if (!GameState.Fighter.Energy.IsMax())
		{
			this.EnergyCooldown = new Cooldown("energy", EnergyTime - (span.TotalHours % EnergyTime), CooldownType.Energy);
			this.AddEnergyCooldown();
		}
		else
		{
			this.EnergyCooldown = null;
			MonoSingleton<TimerManager>.Instance.Remove("energy");
		}
		this.Save();
	}

	public void AddEnergyCooldown()
	{
		if (GameState.Fighter != null && GameState.Fighter.State == this) {
			// The timer calls OnEnergyComplete when it expires, and that method re-registers
			// itself here until energy is full.
			MonoSingleton<TimerManager>.Instance.AddNew(this.EnergyCooldown, this.OnEnergyComplete);
		}
	}

	public void ForceLevel(int level)
	{
		// Level is clamped to the range 0 to MaxLevel before any rewards are granted.
		level = level.Clamp(0, Data.Instance.Fighter.MaxLevel);

		// Health and stamina rewards are given for every level above the current one up to and
		// including the target; a lower target gives nothing back and just sets Level.
		for (int i = Level + 1; i <= level; i++)
		{
			FighterLevel info = Data.Instance.Fighter.GetLevelInfo(i);
			Reward health = info.Rewards.Find(r => r.Type == RewardType.MaxHealth);
			Reward stamina = info.Rewards.Find(r => r.Type == RewardType.MaxStamina);

			if (health != null) {
				this.IncreaseHealth(health.GetReward<int>());
			}
			if (stamina != null) {
				this.IncreaseStamina(stamina.GetReward<int>());
			}
		}

		// Level is set only after the loop, because the loop bounds read the old Level.
		this.Level = level;
		this.Save();
	}

	public void Save()
	{
		// Instances that are not active, such as ones still being built or loaded, never write the
		// cache.
		if (GameState.Fighter != null && GameState.Fighter.State != null && GameState.Fighter.State == this)
		{
			GameState.SaveToCache();
		}
	}

	# region Serialisation

	public JsonObject Serialise()
	{
		var dict = new Dictionary<string, JsonObject>();

		dict.Add("id", this.Id.ToJson());
		dict.Add("index", this.Index.ToJson());
		dict.Add("server", this.OnServer.ToJson());

		dict.Add("user", this.UserId.ToJson());
		dict.Add("location", this.m_Location.ToJson());

		dict.Add("lvl", this.Level.ToJson());
		dict.Add("exp", this.Exp.ToJson());
		dict.Add("win", this.Wins.ToJson());
		dict.Add("loss", this.Losses.ToJson());
		dict.Add("health", this.Health.ToJson());
		dict.Add("stamina", this.Stamina.ToJson());

		// The key is left out when no cooldown is running; Deserialise checks for it with
		// Contains.
		if (this.EnergyCooldown != null) {
			dict.Add("energy", this.EnergyCooldown.ToJson());
		}
		dict.Add("pend-lvl", this.LevelRewards.ToJson());

		List<int> disciplines = PrimaryDisciplines.Extract(d => (int)d);
		dict.Add("discipline", disciplines.ToJson());

		dict.Add("level-time", this.m_TimeSinceLevel.Ticks.ToJson());

		// Ensures that the debut isnt 0
		if (!this.Debut.HasValue || this.Debut.Value.Ticks == 0) {
			UnityEngine.Debug.LogWarning("Fixing Debut");

			this.Debut = DateTime.Now;
		}
		dict.Add("debut", this.Debut.Value.Ticks.ToJson());

		// The hash covers only Level and Exp, so edits to other fields do not change it.
		dict.Add("hash", this.GetHash().ToJson());

		return dict.ToJson();
	}

	public void Deserialise(JsonObject json)
	{
		this.Id = json["id"].String;
		this.Index = json["index"].Int;
		// Placeholder ids containing "fighter", such as the one MakeFighter sets, are swapped for
		// a fresh GUID.
		if (Id.Contains("fighter")) {
			this.Id = Guid.NewGuid().ToString();
		}

		if (json.Contains("server")) {
			this.OnServer = json["server"].Boolean;
		}

		this.UserId = json["user"].String;
		this.m_Location = json["location"].String;
		// An empty location keeps the constructor's default, and any id without "loc" is reset to
		// "loc5".
		if (m_Location != string.Empty)
		{
			if (!this.m_Location.Contains("loc")) {
				this.m_Location = "loc5";
			}

			this.Location = Data.Instance.Teams.GetLocation(m_Location);
		}

		this.Level = json["lvl"].Int;
		this.Exp = json["exp"].Int;
		this.Wins = json["win"].Int;
		this.Losses = json["loss"].Int;
		this.Health = json["health"].Int;
		this.Stamina = json["stamina"].Int;

		if (json.Contains("energy")) {
			this.EnergyCooldown = json["energy"].To<Cooldown>();
			// The restored cooldown is registered only if this state is already the active
			// fighter's.
			this.AddEnergyCooldown();
		}
		this.LevelRewards = json["pend-lvl"].ToListInt();

		// If the key is absent, the fighter is left with an empty discipline list.
		this.m_Disciplines = new List<Discipline>();
		json.Try("discipline", obj => {
			this.m_Disciplines = obj.ToListInt().Extract(e => (Discipline)e);
		});

		// The time since the last level
		if (json.Contains("level-time")) {
			this.m_TimeSinceLevel = new DateTime(json["level-time"].Long);
		}

		// Since last play
		if (json.Contains("debut")) {
			this.Debut = new DateTime(json["debut"].Long);

			if (!Debut.HasValue || this.Debut.Value.Ticks == 0) {
				UnityEngine.Debug.LogWarning("Fixing Debut");

				this.Debut = DateTime.Now;
			}
		} else {
			this.Debut = DateTime.Now;
		}

		// The check runs only before GameState.AttemptedLoad is set, that is, during the first
		// load. A mismatch flags the game as cheated, but the data is still kept.
		if (!GameState.AttemptedLoad && json.Contains("hash")) {
			string hash = json["hash"].String;

			if (GetHash() != hash)
			{
				UnityEngine.Debug.LogError("State : " + Id + " has been tampered with!");
				GameState.Cheated = true;
			}
		}
	}

	# endregion

	private string GetHash()
	{
		// For example, Level 2 with Exp 10 hashes the number 2 * 14 + (10 + 95745) = 95783.
		return (Level * LevelVal + (Exp + ExpVal)).HashToMD5();
	}
}
