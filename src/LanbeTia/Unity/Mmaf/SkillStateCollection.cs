#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LanbeTia.Unity.Json;
#endregion // Using Directives

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Collection of Skill states for a fighter
    /// </summary>
    /// <example>
    /// {
    ///    "s": [ { "i":'Id', "l": Int }, ...]
    /// }
    /// </example>
    public class SkillStateCollection : FighterSaveState
    {
        /// <summary>
        /// XP values for each level of up a skill can properly have
        /// </summary>
        public static readonly List<int> Xp = new List<int>() { 3, 7, 12 };

        /// <summary>
        /// Maximum level of a skill
        /// </summary>
        public const int MaxLevel = 3;

        /// <summary>
        /// Salt appended after the concatenated skill ids before hashing; changing it makes every
        /// existing save fail the tamper check.
        /// </summary>
        private const string SkillVal = "lliks";
        /// <summary>
        /// Saves whose "b" value is below this rerun the training-reward migration in
        /// OnDeserialised once, then store this value.
        /// </summary>
        private const int BombVersion = 5;

        /// <summary>
        /// Lookup by id; always holds the same SkillState objects as m_StateList, so both must be
        /// updated together.
        /// </summary>
        private Dictionary<string, SkillState> m_States;
        /// <summary>
        /// Ordered list that drives serialisation and the hash; its order decides the hash string.
        /// </summary>
        private List<SkillState> m_StateList;

        // A new collection is current; a save without "b" predates the migration (DeserialiseState).
        private int m_Bomb = BombVersion;

        #region Properties

        /// <summary>
        /// Gets whether we should update step on save or not
        /// </summary>
        override protected bool UpdateStepOnSave { get { return true; } }

        /// <summary>
        /// Returns list of states (CLONE)
        /// </summary>
        public List<SkillState> States
        {
            // Callers get a copy of the list, so adding or removing through it does not change the
            // collection.
            get { return m_StateList.Clone(); }
        }

        /// <summary>
        /// Gets the number
        /// </summary>
        public int Count
        {
            get { return m_StateList.Count; }
        }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// Constructs the collection
        /// </summary>
        /// <param name="info"></param>
        public SkillStateCollection(FighterInfo info)
            : this()
        {
            List<Skill> skills = info.Skills;
            AddSkills(skills);

            // Raises each newly added skill to the level the fighter info gives it; skills
            // rejected by AddSkills have no state and are skipped.
            for (int i = 0; i < skills.Count; ++i)
            {
                SkillState state = GetState(skills[i].Id);
                while (state != null && state.Level < skills[i].Level) { state.IncreaseLevel(); }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SkillStateCollection()
        {
            Reset();
        }
        #endregion // Constructor

        #region Public Methods
        /// <summary>
        /// Returns sum of available cards by skill
        /// </summary>
        /// <returns></returns>
        public int GetAvailableCount()
        {
            return m_StateList.Sum(s => s.GetMaxCards());
        }

        /// <summary>
        /// Test if deck is unlocked
        /// </summary>
        /// <returns></returns>
        public bool IsDeckUnlocked()
        {
            // Deck unlocks once all skills together can supply at least 40 cards.
            return GetAvailableCount() >= 40;
        }

        /// <summary>
        /// Toggles a changed state to on
        /// </summary>
        /// <param name="id"></param>
        public void AddChanged(string id)
        {
            SkillState state = GetState(id);
            if (state != null)
            {
                state.ToggleChanged(true);
            }
        }

        /// <summary>
        /// Toggles all changed states to off
        /// </summary>
        public void RemoveAllChanged()
        {
            m_StateList.ForEach(s => s.ToggleChanged(false));
        }

        /// <summary>
        /// Toggles a changed state to off
        /// </summary>
        /// <param name="id"></param>
        /// <param name="save"></param>
        public void RemoveChanged(string id, bool save = true)
        {
            SkillState state = GetState(id);
            if (state != null && state.Changed)
            {
                state.ToggleChanged(false);
                // Pass save false when clearing several ids in a row to avoid one save per id.
                if (save) { Save(); }
            }
        }

        /// <summary>
        /// Adds skills to the collection
        /// </summary>
        /// <param name="skills"></param>
        public void AddSkills(List<Skill> skills)
        {
            for (int i = 0; i < skills.Count; ++i)
            {
                // Null entries and skills outside the valid deck disciplines are silently skipped.
                if (skills[i] != null && IsAllowed(skills[i].Move.Discipline))
                {
                    AddSkillById(skills[i].Id);
                }
            }
        }

        /// <summary>
        /// Adds a skill to the collection
        /// </summary>
        /// <param name="id"></param>
        public void AddSkill(string id)
        {
            if (!IsLearned(id))
            {
                AddSkillById(id);
                Save();
            }
        }

        /// <summary>
        /// Checks whether the skill is learned
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsLearned(string id)
        {
            return (GetState(id) != null);
        }

        /// <summary>
        /// Gets the skill state for a particular skill
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SkillState GetState(string id)
        {
            if (m_States.ContainsKey(id))
            {
                return m_States[id];
            }
            return null;
        }

        /// <summary>
        /// Gets the level of a particular skill
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetLevel(string id)
        {
            if (IsLearned(id))
            {
                return GetState(id).Level;
            }
            return 0;
        }

        /// <summary>
        /// Gets the exp of a particular skill
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetExp(string id)
        {
            if (IsLearned(id))
            {
                return GetState(id).UseCount;
            }
            return 0;
        }

        /// <summary>
        /// Increases the use count of a skill
        /// </summary>
        /// <param name="skill"></param>
        /// <param name="amount"></param>
        public void IncreaseUseCount(Skill skill, int amount)
        {
            // Basic skills never gain use count or level, even when learned.
            if (IsLearned(skill.Id) && IsAllowed(skill.Move.Discipline) && skill.Move.Discipline != Discipline.Basic)
            {
                SkillState state = GetState(skill.Id);
                // Skills at MaxLevel stop collecting use count entirely.
                if (state.Level < MaxLevel)
                {
                    state.IncreaseCount(amount);
                    int count = state.UseCount;
                    // Experience needed is looked up from the skill for its current level, before
                    // the level-up below.
                    int exp = skill.GetExpForLevel(state.Level);

                    if (count >= exp)
                    {
                        state.IncreaseLevel();
                        state.ToggleChanged(true);

                        // Leftover use count carries into the next level by recursion; the amount
                        // passed is added again on top of the count already held, so the state's
                        // count handling decides the net result. Recursion stops at MaxLevel or
                        // when the count falls short.
                        IncreaseUseCount(skill, count - exp);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if any of the States are new.
        /// </summary>
        /// <returns></returns>
        public List<SkillState> GetNew()
        {
            return m_StateList.FindAll(s => s.IsNew);
        }

        //Checks if any of the States have gotten a new level since the last game.
        public List<SkillState> GetLevelled()
        {
            return m_StateList.FindAll(s => s.IsLevelled);
        }
        #endregion // Public Methods

        #region Private Methods
        /// <summary>
        /// Adds a new skill to the collection
        /// </summary>
        /// <param name="id"></param>
        private void AddSkillById(string id)
        {
            if (!IsLearned(id))
            {
                // New skills start at level 0 and are flagged changed so they show as new.
                SkillState state = new SkillState(id, 0);
                state.ToggleChanged(true);

                m_States.Add(id, state);
                m_StateList.Add(state);
            }
        }

        /// <summary>
        /// Resets the collection
        /// </summary>
        private void Reset()
        {
            m_States = new Dictionary<string, SkillState>();
            m_StateList = new List<SkillState>();
        }
        #endregion // Private Methods

        #region Overrides

        /// <summary>
        /// Handles deserialisation after users have deserialised
        /// </summary>
        /// <param name="user"></param>
        /// <param name="fighter"></param>
        override public void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            List<Discipline> blackBelts = fighter.Training.GetUnlockedDisciplines();

            // One-time migration for older saves: state is rebuilt from training progress in
            // black-belt disciplines.
            if (m_Bomb < BombVersion)
            {
                // Clears loaded skills; only skills re-awarded below and the starting and basic
                // skills added afterwards remain.
                Reset();
#pragma warning disable
                List<TrainingDiscipline> discs = blackBelts.Extract(d => Data.Instance.Training.GetDiscipline(d));
                List<TrainingRank> ranks = discs.Extract(d => d.Ranks).Flatten();
                List<TrainingNode> nodes = ranks.Extract(r => r.Nodes).Flatten();
                List<TrainingReward> rewards = ranks.Extract(r => r.GetRewardNodes()).Flatten();
#pragma warning restore

                //Add moves belonging to complete nodes that have not been rewarded
                foreach (TrainingNode node in nodes)
                {
                    // Complete nodes whose next node is an unrewarded move reward get that reward
                    // node completed first, so the loop below can award it.
                    if (node.IsComplete(fighter))
                    {
                        TrainingReward tr = node.Next as TrainingReward;
                        if (tr != null && tr.Reward.Type == RewardType.Move)
                        {
                            fighter.Training.CompleteNode(tr.Id);
                        }
                    }
                }

                //Award moves belonging to complete reward nodes
                foreach (TrainingReward reward in rewards)
                {
                    if (reward.IsComplete(fighter) && reward.Reward.Type == RewardType.Move)
                    {
                        reward.Reward.Award(user, fighter);
                    }
                }

                m_Bomb = BombVersion;
            }

            // Runs on every load, so starting skills for unlocked disciplines and all basic skills
            // are always present; AddSkillById ignores duplicates.
            AddSkills(Data.Instance.Skills.GetStarting(blackBelts));
            AddSkills(Data.Instance.Skills.GetSkills(Discipline.Basic));
        }

        /// <summary>
        /// Serialises collection
        /// </summary>
        /// <returns></returns>
        override public JsonObject SerialiseState()
        {
            Dictionary<string, JsonObject> obj = new Dictionary<string, JsonObject>();
            obj.Add("s", m_StateList.ToJson());
            obj.Add("b", m_Bomb.ToJson());
            // Hash covers only skill ids in list order, not levels or use counts.
            obj.Add("#", GetHash().ToJson());
            return obj.ToJson();
        }
        /// <summary>
        /// Overridden in children to restore the state from json
        /// </summary>
        /// <param name="json"></param>
        override public void DeserialiseState(JsonObject json)
        {
            m_Bomb = 0;
            json.Try("s", obj => m_StateList = obj.ToList<SkillState>(), "states");
            // Older format with a plain id array; every skill is rebuilt at level 0.
            json.Try("skills", obj => { Reset(); for (int i = 0; i < obj.Count; ++i) { m_StateList.Add(new SkillState(obj[i].String, 0)); } });
            json.Try("changed", obj => { List<string> ids = obj.ToListString(); for (int i = 0; i < ids.Count; ++i) { AddChanged(ids[i]); } });

            json.Try("b", obj => m_Bomb = obj.Int, "upgm");

            // Index is rebuilt from the list after all formats are read; duplicate ids in a save
            // make Add throw.
            m_States = new Dictionary<string, SkillState>();
            m_StateList.ForEach(s => m_States.Add(s.Id, s));

            json.Try("#", obj =>
            {
                // Check is skipped when GameState.AttemptedLoad is set; a mismatch only logs and
                // flags the player as cheated, it does not reject the data.
                if (!GameState.AttemptedLoad && GetHash() != obj.String)
                {
                    Debug.LogError("Skill States has been tampered with!\n" + json.ToString());
                    GameState.Cheated = true;
                }
            }, "hash");
        }
        #endregion // Overrides

        #region Utilities
        /// <summary>
        /// Gets the hash used in verification
        /// </summary>
        /// <returns></returns>
        private string GetHash()
        {
            string value = string.Empty;
            // Example: ids "a" and "b" hash the string "ab" followed by the salt.
            m_StateList.ForEach(s => value += s.Id);
            value += SkillVal;
            return value.HashToMD5();
        }

        /// <summary>
        /// Returns whether the discipline is allowed or not
        /// </summary>
        /// <param name="discipline"></param>
        /// <returns></returns>
        private static bool IsAllowed(Discipline discipline)
        {
            return Deck.GetValidDeckDisciplines().Contains(discipline);
        }
        #endregion // Utilities
    }
}
