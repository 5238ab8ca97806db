/*
 * Tracks a fighter's training progress: unlocked disciplines with their belt and order, stars per
 * training node, and high scores per id. Unlocking and belt changes go through UnlockDiscipline
 * and SetBelt; stars and scores only ever go up. On save, a hash over the discipline states, a
 * fixed string and the star values is written beside the data under "#". On load the matching hash
 * for the saved version is recomputed and compared, and a mismatch sets GameState.Cheated.
 * Version-one data is converted by setting belts and queuing the reward nodes in
 * m_RewardConversion, which OnDeserialised then completes and awards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingState : FighterSaveState
    {
        public event Action<Discipline, DisciplineBelt> BeltUnlocked = delegate { };

        /// <summary>
        /// Added to the version-one hash sum.
        /// </summary>
        private const int TrainingVal = 1337101;
        /// <summary>
        /// Appended to the version-two and current hash strings.
        /// </summary>
        private const string TrainingVal2 = "gsogdsaf";

        /// <summary>
        /// Only ConvertFromVersionOne fills this; OnDeserialised awards the entries the fighter has
        /// unlocked.
        /// </summary>
        private List<TrainingReward> m_RewardConversion;
        /// <summary>
        /// Node or session id to best stars; a key being present means the node is finished, even
        /// at 0 stars.
        /// </summary>
        private Dictionary<string, int> m_SessionStars;
        /// <summary>
        /// Best score per id; saved under "highscore" but read under "h" in DeserialiseState.
        /// </summary>
        private Dictionary<string, int> m_HighScores;
        /// <summary>
        /// One entry per discipline, each with an Order starting at 0 in unlock order.
        /// </summary>
        private List<DisciplineState> m_Disciplines;

        public TrainingState()
        {
            m_SessionStars = new Dictionary<string, int>(0);
            m_HighScores = new Dictionary<string, int>(0);
            m_Disciplines = new List<DisciplineState>();
            m_RewardConversion = new List<TrainingReward>();
        }

        /// <summary>
        /// Unlocks each training discipline from the fighter info and sets its starting belt.
        /// </summary>
        public TrainingState(FighterInfo info) : this()
        {
            info.GetTrainingDisciplines().ForEach((Discipline d) =>
            {
                SetBelt(d, info.GetTrainingBelt(d), true);
            });
        }

        protected override int CurrentVersion
        {
            get
            {
                return 3;
            }
        }

        public DisciplineState GetDisciplineState(Discipline discipline)
        {
            return m_Disciplines.Find((DisciplineState d) => { return d.Discipline == discipline; });
        }

        public bool IsDisciplineUnlocked(Discipline discipline)
        {
            return GetDisciplineState(discipline) != null;
        }

        /// <summary>
        /// Returns the disciplines with Order 0 and 1, the first two unlocked.
        /// </summary>
        public List<Discipline> GetPrimaryDisciplines()
        {
            return new List<Discipline>()
            {
                m_Disciplines.Find((DisciplineState d) =>
                {
                    return d.Order == 0;
                }).Discipline,
                m_Disciplines.Find((DisciplineState d) =>
                {
                    return d.Order == 1;
                }).Discipline
            };
        }

        public bool HasUnlockedAnyDiscipline(params Discipline[] discipline)
        {
            for (int i = 0; i < discipline.Length; i++)
            {
                if (IsDisciplineUnlocked(discipline[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sorts the stored list in place by Order, which also sets the order the disciplines are
        /// saved and hashed in.
        /// </summary>
        public List<Discipline> GetUnlockedDisciplines()
        {
            m_Disciplines.Sort((DisciplineState x, DisciplineState y) => { return x.Order.CompareTo(y.Order); });

            return m_Disciplines.Extract((DisciplineState d) => { return d.Discipline; });
        }

        /// <summary>
        /// Does nothing if already unlocked; an invalid discipline only logs a warning and is not
        /// added.
        /// </summary>
        public void UnlockDiscipline(Discipline discipline)
        {
            var state = GetDisciplineState(discipline);
            if (state == null)
            {
                if (Data.Instance.Training.IsValidDiscipline(discipline))
                {
                    state = new DisciplineState(discipline);
                    state.SetOrder(GetNextDisciplineOrder());
                    m_Disciplines.Add(state);
                    Save();
                }
                else
                {
                    // NOTE This error is intentionally verbose. Please keep.
                    Debug.LogWarning("Tried to unlock discipline that is not valid: " + discipline + "\n");
                }
            }
        }

        /// <summary>
        /// Starts at White, so with no disciplines the result is White.
        /// </summary>
        public DisciplineBelt GetHighestBelt()
        {
            DisciplineBelt belt = DisciplineBelt.White;

            for (int i = 0; i < m_Disciplines.Count; i++)
            {
                if (belt < m_Disciplines[i].Belt)
                {
                    belt = m_Disciplines[i].Belt;
                }
            }

            return belt;
        }

        /// <summary>
        /// Counts disciplines at or above the belt by enum order: with Yellow and Orange held,
        /// asking for Yellow gives 2.
        /// </summary>
        public int GetBeltCount(DisciplineBelt belt)
        {
            var discs = m_Disciplines.FindAll((DisciplineState d) => { return d.Belt >= belt; });

            return discs.Count;
        }

        public DisciplineBelt GetBelt(Discipline discipline)
        {
            var state = GetDisciplineState(discipline);
            if (state != null)
            {
                return state.Belt;
            }

            return DisciplineBelt.White;
        }

        /// <summary>
        /// Unlocks first so the state exists; the event and Save run only when the discipline
        /// state's SetBelt returns true.
        /// </summary>
        public void SetBelt(Discipline discipline, DisciplineBelt belt, bool save = true)
        {
            UnlockDiscipline(discipline);

            var state = GetDisciplineState(discipline);
            if (state.SetBelt(belt))
            {
                BeltUnlocked.AttemptInvoke(discipline, belt);
                Save();
            }
        }

        /// <summary>
        /// Marks a node finished by making a star entry with 0 stars.
        /// </summary>
        public void CompleteNode(string nodeId)
        {
            SetStars(nodeId, 0);
        }

        public bool IsNodeFinished(string nodeId)
        {
            return m_SessionStars.ContainsKey(nodeId);
        }

        /// <summary>
        /// The entry is made at 0 first so Max always has a stored value to compare with.
        /// </summary>
        public void SetStars(string sessionId, int stars)
        {
            if (!IsNodeFinished(sessionId))
            {
                m_SessionStars.Add(sessionId, 0);
            }

            m_SessionStars[sessionId] = m_SessionStars[sessionId].Max(stars);
            Save();
        }

        public int GetStars(string sessionId)
        {
            if (IsNodeFinished(sessionId))
            {
                return m_SessionStars[sessionId];
            }

            return 0;
        }

        /// <summary>
        /// Counts finished nodes with exactly this many stars, skipping nodes the training data no
        /// longer has or whose stars are not valid.
        /// </summary>
        public int GetStarCounts(int amount)
        {
            return m_SessionStars.Where((KeyValuePair<string, int> pair) =>
            {
                if (pair.Value == amount)
                {
                    TrainingNode node = Data.Instance.Training.GetNode(pair.Key);
                    if (node != null && node.HasValidStars)
                    {
                        return true;
                    }

                    return false;
                }
                return false;
            }).Count();
        }

        /// <summary>
        /// Unlike the one-argument overload, this counts nodes with at least the given stars and
        /// matches the node's rank belt.
        /// </summary>
        public int GetStarCounts(int amount, DisciplineBelt belt, TrainingLocation location)
        {
            return m_SessionStars.Where((KeyValuePair<string, int> pair) =>
            {
                if (pair.Value >= amount)
                {
                    TrainingNode node = Data.Instance.Training.GetNode(pair.Key);
                    if (node != null && node.HasValidStars && node.Rank.Belt == belt)
                    {
                        // TrainingLocation.None matches any location.
                        if (location == TrainingLocation.None || node.Location == location)
                        {
                            return true;
                        }
                    }

                    return false;
                }

                return false;
            }).Count();
        }

        /// <summary>
        /// Keeps the higher score; a first score is stored even if it is 0 or negative.
        /// </summary>
        public void SetHighScore(string id, int score)
        {
            if (m_HighScores.ContainsKey(id))
            {
                if (score > m_HighScores[id])
                {
                    m_HighScores[id] = score;
                }
            }
            else
            {
                m_HighScores.Add(id, score);
            }

            Save();
        }

        public int GetHighScore(string id)
        {
            if (m_HighScores.ContainsKey(id))
            {
                return m_HighScores[id];
            }
            return 0;
        }

        /// <summary>
        /// Scores on the given belt count as 0, so with {a: 500 on Blue, b: 300 elsewhere} and belt
        /// Blue the result is 300.
        /// </summary>
        public int GetHighestScore(DisciplineBelt belt)
        {
            // NOTE Skip high scores if they are part of a training belt.
            if (m_HighScores.Count > 0)
            {
                return m_HighScores.Max((KeyValuePair<string, int> pair) =>
                {
                    if (Data.Instance.Training.GetBelt(pair.Key) == belt)
                    {
                        // NOTE Return 0 (a non highscore) if the highscore is part of a training session.
                        return 0;
                    }

                    return pair.Value;
                });
            }

            return 0;
        }

        /// <summary>
        /// Unlocks only the fighter's primary disciplines again, with orders from 0; stars and high
        /// scores are kept.
        /// </summary>
        public void Reset()
        {
            m_Disciplines = new List<DisciplineState>();

            GameState.Fighter.State.PrimaryDisciplines.ForEach((Discipline d) =>
            {
                UnlockDiscipline(d);
            });
        }

        /// <summary>
        /// With orders 0 and 1 held, the next is 2; an empty list gives 0.
        /// </summary>
        private int GetNextDisciplineOrder()
        {
            if (m_Disciplines.Count == 0)
            {
                return 0;
            }

            return m_Disciplines.Max((DisciplineState d) => { return d.Order; }) + 1;
        }

        /// <summary>
        /// The hash is worked out from the same disciplines and stars written here, so
        /// DeserialiseState can check them with GetCurrentHash.
        /// </summary>
        public override JsonObject SerialiseState()
        {
            Dictionary<string, JsonObject> json = new Dictionary<string, JsonObject>()
            {
                { "d", m_Disciplines.ToJson() },
                { "#", GetCurrentHash().ToJson() }
            };

            if (m_SessionStars.Count > 0)
            {
                json.Add("s", m_SessionStars.ToJson());
            }

            if (m_HighScores.Count > 0)
            {
                json.Add("highscore", m_HighScores.ToJson());
            }

            return json.ToJson();
        }

        /// <summary>
        /// Stars must be loaded before any hash check, since all three hash methods add the star
        /// values.
        /// </summary>
        public override void DeserialiseState(JsonObject json)
        {
            m_HighScores = new Dictionary<string, int>();
            m_SessionStars = new Dictionary<string, int>();

            json.Try("s", (JsonObject obj) =>
            {
                m_SessionStars = obj.ToStringIntDict();
            }, "stars");

            json.Try("h", (JsonObject obj) =>
            {
                m_HighScores = obj.ToStringIntDict();
            }, "highscore");

            // NeedsUpgrade and JsonVersion come from the base class; data already at the current
            // version is read from "d".
            if (!NeedsUpgrade)
            {
                json.Try("d", (JsonObject obj) =>
                {
                    m_Disciplines = obj.ToList<DisciplineState>();
                }, "disciplines");

                CheckHash(json, GetCurrentHash());
            }
            else if (JsonVersion == 2)
            {
                // The raw discipline JSON is kept because the version-two hash is worked out from
                // it, one entry per discipline.
                List<JsonObject> disciplineStates = new List<JsonObject>();
                json.Try("disciplines", (JsonObject obj) =>
                {
                    m_Disciplines = obj.ToList<DisciplineState>();
                    disciplineStates = obj.Array;
                });

                CheckHash(json, GetVersionTwoHash(disciplineStates));
            }
            else
            {
                // The hash is checked against the old belts before ConvertFromVersionOne replaces
                // the disciplines.
                CheckHash(json, GetVersionOneHash(json));
                ConvertFromVersionOne(json);
            }
        }

        /// <summary>
        /// The converted rewards are handled first; then every reward node in the training data
        /// that the fighter has completed is awarded.
        /// </summary>
        public override void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            foreach (TrainingReward reward in m_RewardConversion)
            {
                if (!reward.IsLocked(fighter))
                {
                    CompleteNode(reward.Id);
                    reward.Reward.Award(user, fighter);
                }
            }

            // Collects the reward nodes from the ranks of every discipline in the training data.
            List<TrainingRank> ranks = Data.Instance.Training.Disciplines.Extract((TrainingDiscipline d) => { return d.Ranks; }).Flatten();
            List<TrainingReward> result = ranks.Extract((TrainingRank r) => { return r.GetRewardNodes(); }).Flatten();

            List<TrainingReward> completed = result.FindAll((TrainingReward r) => { return r.IsComplete(fighter); });
            completed.ForEach((TrainingReward c) =>
            {
                c.Reward.Award(user, fighter);
            });
        }

        /// <summary>
        /// Does nothing when no "#" is stored or GameState.AttemptedLoad is set; on a mismatch it
        /// logs the data and sets Cheated without saving.
        /// </summary>
        private void CheckHash(JsonObject json, string hash)
        {
            json.Try("#", (JsonObject obj) =>
            {
                // NOTE Deserialising a fighter twice will fail because the hash needs to be re-initialised.
                // Most of the time, this will not be an issue as we create a new fighter when they log in / change character.
                //
                // Do not save here, as GameState is not yet fully accessible.
                if (!GameState.AttemptedLoad && hash != obj.String)
                {
                    Debug.LogError("Training has been tampered with!\n" + json.ToString());
                    GameState.Cheated = true;
                }
            }, "hash");
        }

        /// <summary>
        /// A sum, not a string: the belt values plus TrainingVal plus every star count, then hashed
        /// as one integer.
        /// </summary>
        private string GetVersionOneHash(JsonObject json)
        {
            Dictionary<Discipline, DisciplineBelt> oldBelts = new Dictionary<Discipline, DisciplineBelt>();
            json.Try("belts", (JsonObject obj) =>
            {
                oldBelts = obj.ToEnumEnumDict<Discipline, DisciplineBelt>();
            });

            int val = 0;
            foreach (var belt in oldBelts.Keys)
            {
                val += (int)oldBelts[belt];
            }

            val += TrainingVal;

            foreach (var key in m_SessionStars.Keys)
            {
                val += m_SessionStars[key];
            }

            return val.HashToMD5();
        }

        /// <summary>
        /// Pairs each discipline with the raw JSON entry at the same index, so both lists must have
        /// the same order and length.
        /// </summary>
        private string GetVersionTwoHash(List<JsonObject> disciplineStates)
        {
            string val = string.Empty;

            for (int i = 0; i < m_Disciplines.Count; i++)
            {
                val += m_Disciplines[i].GetVersionTwoHash(disciplineStates[i]);
            }

            val += TrainingVal2;

            foreach (var key in m_SessionStars.Keys)
            {
                val += m_SessionStars[key];
            }

            return val.HashToMD5();
        }

        /// <summary>
        /// String concatenation, so both the order of the disciplines and the order the star keys
        /// come out in change the result.
        /// </summary>
        private string GetCurrentHash()
        {
            string val = string.Empty;

            foreach (DisciplineState state in m_Disciplines)
            {
                val += state.GetCurrentHash();
            }

            val += TrainingVal2;

            foreach (var key in m_SessionStars.Keys)
            {
                val += m_SessionStars[key];
            }

            return val.HashToMD5();
        }

        /// <summary>
        /// Rebuilds disciplines from the old discipline-to-belt map and queues reward nodes for
        /// OnDeserialised.
        /// </summary>
        private void ConvertFromVersionOne(JsonObject json)
        {
            m_Disciplines = new List<DisciplineState>();
            m_RewardConversion = new List<TrainingReward>();
            json.Try("belts", (JsonObject obj) =>
            {
                var oldBelts = obj.ToEnumEnumDict<Discipline, DisciplineBelt>();
                foreach (var belt in oldBelts)
                {
                    TrainingDiscipline discipline = Data.Instance.Training.GetDiscipline(belt.Key);
                    if (discipline != null)
                    {
                        // Called with save false while loading; disciplines the training data no
                        // longer has are skipped.
                        SetBelt(discipline.Type, belt.Value, false);

                        // Ranks are walked in order, gathering reward nodes up to and including
                        // the rank of the saved belt: with ranks White, Yellow, Orange and a saved
                        // Yellow, nodes from White and Yellow are queued.
                        foreach (var rank in discipline.Ranks)
                        {
                            foreach (var node in rank.Nodes)
                            {
                                TrainingReward reward = node as TrainingReward;
                                if (reward != null)
                                {
                                    m_RewardConversion.Add(reward);
                                }
                            }

                            // The break comes after this rank's nodes are added, so the current
                            // belt's own rewards are queued too.
                            if (rank.Belt == belt.Value)
                            {
                                break;
                            }
                        }
                    }
                }
            });
        }
    }
}
