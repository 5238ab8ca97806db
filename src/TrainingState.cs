/*
 * DisciplineState holds one discipline's belt, experience (clamped to the requirement of the rank
 * for that belt), and display order, with the rank looked up in Data.Instance.Training.
 * TrainingState owns the unlocked DisciplineStates plus best session stars and high scores per
 * node id. Most changes save through GameState only when this instance is the fighter's current
 * training. Serialise writes version 2 with an MD5 hash over discipline states, a salt and star
 * values. Deserialise compares that hash, setting GameState.Cheated on a mismatch, and rebuilds
 * older data from a belt dictionary, collecting earned rewards into RewardConversion.
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;

/// <summary>
/// m_Rank is fetched by the discipline constructor, SetBelt and Deserialise. The parameterless
/// constructor leaves it null, so IsMax and AddExp need one of those to have run first.
/// </summary>
public class DisciplineState : ISerialisable, IDeserialisable {
    private const string DiscVal = "belts";
    private TrainingRank m_Rank;

    public DisciplineState() {
        Discipline = global::Discipline.None;
        Belt = DisciplineBelt.White;
        Exp = 0;
        Order = -1;
    }
    /// <summary>
    /// If the training data lacks this discipline, GetRank logs an error and the rank stays null.
    /// </summary>
    public DisciplineState(Discipline discipline) : this() {
        Discipline = discipline;
        m_Rank = GetRank();
    }

    /// <summary>
    /// Because AddExp clamps Exp to the rank requirement, equality means the cap for the current
    /// belt is reached.
    /// </summary>
    public bool IsMax { get { return Exp == m_Rank.ExpRequired; } }
    public Discipline Discipline { get; private set; }
    public DisciplineBelt Belt { get; private set; }
    public int Exp { get; private set; }
    public int Order { get; private set; }

    public void SetOrder(int order) {
        Order = order;
    }
    public void AddExp(int exp) {
        // With ExpRequired 100 and Exp 90, adding 25 gives 100. A negative amount cannot take Exp
        // below 0.
        Exp = (Exp + exp).Clamp(0, m_Rank.ExpRequired);
    }
    public void ResetExp() {
        Exp = 0;
    }
    /// <summary>
    /// Belts compare by enum value, so only a higher belt is accepted. It resets Exp to 0 and loads
    /// the new belt's rank, while an equal or lower belt returns false and changes nothing.
    /// </summary>
    public bool SetBelt(DisciplineBelt belt) {
        if (Belt < belt) {
            ResetExp();
            Belt = belt;
            m_Rank = GetRank();
            return true;
        }
        return false;
    }
    private TrainingRank GetRank() {
        TrainingDiscipline disc = Data.Instance.Training.GetDiscipline(Discipline);
        if (disc != null) {
            return disc.GetRank(Belt);
        }
        Debug.LogError("Could not find Training Discipline for discipline enum: " + Discipline + "\n");
        return null;
    }

    #region Serialisation
    public JsonObject Serialise() {
        var jsonDict = new Dictionary<string, JsonObject> {
            {"discipline", ((int)Discipline).ToJson()},
            {"belt", ((int)Belt).ToJson()},
            {"exp", Exp.ToJson()},
            {"order", Order.ToJson()},
        };
        return jsonDict.ToJson();
    }
    public void Deserialise(JsonObject json) {
        // Missing keys keep the constructor defaults, and the rank is then looked up for the
        // loaded discipline and belt.
        json.Try("discipline", obj => Discipline = (Discipline)obj.Int);
        json.Try("belt", obj => Belt = (DisciplineBelt)obj.Int);
        json.Try("exp", obj => Exp = obj.Int);
        json.Try("order", obj => Order = obj.Int);

        m_Rank = GetRank();
    }
    /// <summary>
    /// This concatenated string is one piece of TrainingState.GetHash, so changing its format makes
    /// stored hashes mismatch.
    /// </summary>
    public string GetHash() {
        return Discipline.ToString() + Belt.ToString() + Exp.ToString() + Order.ToString() + DiscVal;
    }
    #endregion Serialisation
}
public class TrainingState : ISerialisable, IDeserialisable {
    /// <summary>
    /// Saved data whose "version" is missing or differs from this value goes through the conversion
    /// path in Deserialise.
    /// </summary>
    private const int CurrentVersion = 2;

    /// <summary>
    /// Mixed into the sum hashed by GetOldHash, and TrainingVal2 into the string hashed by GetHash,
    /// so altering either breaks checks on existing saves.
    /// </summary>
    private const int TrainingVal = 1337101;
    private const string TrainingVal2 = "TRAINING_HASH_SALT";

    /// <summary>
    /// The presence of a key marks the node as finished, and the value is its best star count.
    /// </summary>
    private Dictionary<string, int> m_SessionStars;
    private Dictionary<string, int> m_HighScores;
    private List<DisciplineState> m_Disciplines;

    public TrainingState() {
        m_SessionStars = new Dictionary<string, int>(0);
        m_HighScores = new Dictionary<string, int>(0);
        m_Disciplines = new List<DisciplineState>();
        RewardConversion = new List<TrainingReward>();
    }
    /// <summary>
    /// Save inside SetBelt writes nothing here, because a new instance is not yet the fighter's
    /// training.
    /// </summary>
    public TrainingState(FighterInfo info) : this() {
        info.GetTrainingDisciplines().ForEach(d => SetBelt(d, info.GetTrainingBelt(d), save: true));
    }

    public List<TrainingReward> RewardConversion { get; private set; }

    public DisciplineState GetDisciplineState(Discipline discipline) {
        return m_Disciplines.Find(d => d.Discipline == discipline);
    }
    public bool IsDisciplineUnlocked(Discipline discipline) {
        return GetDisciplineState(discipline) != null;
    }
    public List<Discipline> GetUnlockedDisciplines() {
        return m_Disciplines.Extract(d => d.Discipline);
    }
    /// <summary>
    /// Does nothing for a discipline that is already unlocked. A new state gets the next order
    /// after the highest existing one, and an invalid discipline only logs a warning.
    /// </summary>
    public void UnlockDiscipline(Discipline discipline) {
        DisciplineState state = GetDisciplineState(discipline);
        if (state == null) {
            if (Data.Instance.Training.IsValidDiscipline(discipline)) {
                state = new DisciplineState(discipline);
                state.SetOrder(GetNextDisciplineOrder());
                m_Disciplines.Add(state);
                Save();
            }
            else {
                Debug.LogWarning("Tried to unlock discipline that is not valid: " + discipline + "\n");
            }
        }
    }
    /// <summary>
    /// With no unlocked disciplines this returns White.
    /// </summary>
    public DisciplineBelt GetHighestBelt() {
        DisciplineBelt belt = DisciplineBelt.White;
        for (int i = 0; i < m_Disciplines.Count; i++) {
            if (belt < m_Disciplines[i].Belt) {
                belt = m_Disciplines[i].Belt;
            }
        }
        return belt;
    }
    /// <summary>
    /// Unlocks the discipline first if needed. Unlike most mutators, it does not call Save.
    /// </summary>
    public void AddExp(Discipline discipline, int exp) {
        if (IsDisciplineUnlocked(discipline) == false) {
            UnlockDiscipline(discipline);
        }
        GetDisciplineState(discipline).AddExp(exp);
    }
    public bool IsAtMaxExp(Discipline discipline) {
        if (IsDisciplineUnlocked(discipline)) {
            return GetDisciplineState(discipline).IsMax;
        }
        return false;
    }
    public DisciplineBelt GetBelt(Discipline discipline) {
        DisciplineState state = GetDisciplineState(discipline);
        if (state != null) {
            return state.Belt;
        }
        return DisciplineBelt.White;
    }
    /// <summary>
    /// Side effects happen only on an actual belt upgrade: for the active fighter, the belt colour
    /// is updated and a discipline-unlock message may be queued. save: false lets the conversion
    /// path set many belts without writing the cache each time.
    /// </summary>
    public void SetBelt(Discipline discipline, DisciplineBelt belt, bool save = true) {
        UnlockDiscipline(discipline);
        if (GetDisciplineState(discipline).SetBelt(belt)) {
            if (GameState.Fighter != null && GameState.Fighter.Training == this) {
                GameState.Fighter.Customisation.SetBeltColour(belt);

                if (Data.Instance.Training.CanUnlockNewDiscipline()) {
                    MessageState message = MessageFactory.DisciplineUnlock();
                    GameState.Fighter.Messages.AddMessage(message, openPanel: false);
                }
            }
            if (save) {
                Save();
            }
        }
    }
    public void CompleteNode(string id) {
        SetSessionStars(id, 0);
    }
    public bool IsNodeFinished(string id) {
        return m_SessionStars.ContainsKey(id);
    }
    /// <summary>
    /// A node set to 2 and later to 1 keeps 2, and CompleteNode records 0.
    /// </summary>
    public void SetSessionStars(string id, int stars) {
        // Set the maximum number of starts for this session
        if (IsNodeFinished(id) == false) {
            m_SessionStars.Add(id, 0);
        }
        m_SessionStars[id] = m_SessionStars[id].Max(stars);
        Save();
    }
    public int GetSessionStars(string id) {
        return IsNodeFinished(id) ? m_SessionStars[id] : 0;
    }
    /// <summary>
    /// Counts nodes whose best equals amount exactly: with {a:3, b:3, c:1}, GetStarCounts(3) is 2.
    /// </summary>
    public int GetStarCounts(int amount) {
        int count = 0;
        foreach (string id in m_SessionStars.Keys) {
            int stars = m_SessionStars[id];
            if (stars == amount) {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// The first score for an id is stored whatever its value, and later scores replace it only
    /// when strictly higher.
    /// </summary>
    public void SetHighScore(string id, int score) {
        if (m_HighScores.ContainsKey(id)) {
            if (score > m_HighScores[id]) {
                m_HighScores[id] = score;
            }
        }
        else {
            m_HighScores.Add(id, score);
        }
        Save();
    }
    public int GetHighScore(string id) {
        if (m_HighScores.ContainsKey(id)) {
            return m_HighScores[id];
        }
        return 0;
    }

    /// <summary>
    /// Session stars and high scores are kept. GameState.Fighter must be set, and each unlock saves
    /// on its own.
    /// </summary>
    public void Reset() {
        m_Disciplines = new List<DisciplineState>();
        GameState.Fighter.State.PrimaryDisciplines.ForEach(d => UnlockDiscipline(d));
    }
    /// <summary>
    /// Orders 0, 1 and 4 give 5, so orders stay unique even after gaps.
    /// </summary>
    private int GetNextDisciplineOrder() {
        if (m_Disciplines.Count == 0) {
            return 0;
        }
        return m_Disciplines.Max(d => d.Order) + 1;
    }
    private void Save() {
        if (GameState.Fighter != null && GameState.Fighter.Training != null && GameState.Fighter.Training == this) {
            GameState.SaveToCache();
        }
    }

    #region Serialisation
    /// <summary>
    /// The hash is computed from the current disciplines and stars at write time, so it matches
    /// what is saved.
    /// </summary>
    public JsonObject Serialise() {
        var jsonDict = new Dictionary<string, JsonObject> {
            {"disciplines", m_Disciplines.ToJson()},
            {"version", CurrentVersion.ToJson()},
            {"hash", GetHash().ToJson()},
        };
        if (m_SessionStars.Count > 0) {
            jsonDict.Add("stars", m_SessionStars.ToJson());
        }
        if (m_HighScores.Count > 0) {
            jsonDict.Add("highscore", m_HighScores.ToJson());
        }
        return jsonDict.ToJson();
    }
    /// <summary>
    /// Stars are loaded before any hash is computed, because both GetHash and GetOldHash read
    /// m_SessionStars.
    /// </summary>
    public void Deserialise(JsonObject json) {
        m_HighScores = new Dictionary<string, int>();
        m_SessionStars = new Dictionary<string, int>();

        json.Try("stars", obj => m_SessionStars = obj.ToStringIntDict());
        json.Try("highscore", obj => m_HighScores = obj.ToStringIntDict());

        if (json.Contains("version") && json["version"].Int == CurrentVersion) {
            json.Try("disciplines", obj => m_Disciplines = obj.ToList<DisciplineState>());

            CheckHash(json, GetHash());
        }
        else { // version 1 was loaded, convert
            CheckHash(json, GetOldHash(json));

            // Convert disciplines to states and rewards to reward states
            ConvertToCurrentVersion(json);
        }
    }
    /// <summary>
    /// Skipped when GameState.AttemptedLoad is set or no hash is stored. A mismatch only logs and
    /// flags GameState.Cheated, and the loaded data is still used.
    /// </summary>
    private void CheckHash(JsonObject json, string hash) {
        if (GameState.AttemptedLoad == false && json.Contains("hash")) {
            string fileHash = json["hash"].String;
            if (fileHash != hash) {
                Debug.LogError("Training has been tampered with!\n");
                GameState.Cheated = true;
            }
        }
    }
    /// <summary>
    /// Hashes a single int: with old belts of values 2 and 1 and one node with 3 stars, the count
    /// is 2 + 1 + TrainingVal + 3 before MD5.
    /// </summary>
    private string GetOldHash(JsonObject json) {
        Dictionary<Discipline, DisciplineBelt> oldBelts = new Dictionary<Discipline, DisciplineBelt>();
        json.Try("belts", obj => oldBelts = obj.ToEnumEnumDict<Discipline, DisciplineBelt>());

        int count = 0;
        foreach (var disc in oldBelts.Keys) {
            count += (int)oldBelts[disc];
        }
        count += TrainingVal;
        foreach (string id in m_SessionStars.Keys) {
            count += m_SessionStars[id];
        }
        return count.HashToMD5();
    }
    /// <summary>
    /// The result depends on the order of m_Disciplines and of the star dictionary's keys, because
    /// values are concatenated without separators.
    /// </summary>
    private string GetHash() {
        string baseString = string.Empty;
        foreach (DisciplineState state in m_Disciplines) {
            baseString += state.GetHash();
        }
        baseString += TrainingVal2;
        foreach (string id in m_SessionStars.Keys) {
            baseString += m_SessionStars[id].ToString();
        }
        return baseString.HashToMD5();
    }
    /// <summary>
    /// For each old belt whose discipline still exists, sets the belt without saving, then walks
    /// its ranks in order. Rewards are collected from every rank up to and including the one
    /// matching the held belt, or from all ranks if none matches.
    /// </summary>
    private void ConvertToCurrentVersion(JsonObject json) {
        m_Disciplines = new List<DisciplineState>();
        RewardConversion = new List<TrainingReward>();

        json.Try("belts", obj => {
            Dictionary<Discipline, DisciplineBelt> oldBelts = obj.ToEnumEnumDict<Discipline, DisciplineBelt>();
            foreach (var kvp in oldBelts) {

                TrainingDiscipline disc = Data.Instance.Training.GetDiscipline(kvp.Key);
                if (disc != null) {
                    SetBelt(disc.Type, kvp.Value, save: false);

                    foreach (TrainingRank rank in disc.Ranks) {
                        foreach (TrainingNode node in rank.Nodes) {
                            TrainingReward reward = node as TrainingReward;
                            if (reward != null) {
                                RewardConversion.Add(reward);
                            }
                        }
                        if (rank.Belt == kvp.Value) {
                            break;
                        }
                    }
                }
            }
        });
    }
    #endregion Serialisation
}
