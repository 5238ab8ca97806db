/*
 * Stores a skill deck as a list of move ids together with an id, a display name and a title id,
 * and converts it to and from a short-keyed JSON object. A deck is valid only when it holds
 * exactly 40 entries. The same id may appear more than once, and GetSkillCount counts the copies.
 * After a load, OnDeserialised drops ids that skill data no longer has or that the fighter hasn't
 * learned, which can leave the deck invalid.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DeckState : ISerialisable, IDeserialisable, IGameData
    {
        /// <summary>
        /// Move ids in deck order; duplicates are allowed.
        /// </summary>
        private List<string> m_Skills;

        /// <summary>
        /// Looked up through combat data by GetDeckTitle; unset until SetName or Deserialise sets
        /// it.
        /// </summary>
        private string m_TitleId;

        public DeckState()
        {
            SetId(string.Empty);
            Name = "Custom Deck";
            m_Skills = new List<string>();
        }

        public bool IsValid { get { return m_Skills.Count == 40; } }

        public string Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Returns m_Skills.Clone() rather than the field itself; use SetSkills to change the deck.
        /// </summary>
        public List<string> Skills { get { return m_Skills.Clone(); } }

        /// <summary>
        /// The object initializer runs after the constructor and overwrites its defaults with the
        /// source's id, name, title and a cloned skill list.
        /// </summary>
        public static DeckState Clone(DeckState deck)
        {
            return new DeckState()
            {
                Id = deck.Id,
                Name = deck.Name,
                m_TitleId = deck.m_TitleId,
                m_Skills = deck.m_Skills.Clone()
            };
        }

        public void SetId(string id)
        {
            Id = id;
        }

        public void SetName(DeckTitle title, string name)
        {
            m_TitleId = title.Id;
            Name = name;
        }

        public DeckTitle GetDeckTitle()
        {
            return Data.Instance.Combat.GetDeckTitle(m_TitleId);
        }

        /// <summary>
        /// Rebuilds the list from each skill's move id and skips null entries, so 40 slots with
        /// gaps give an invalid deck.
        /// </summary>
        public void SetSkills(List<Skill> skills)
        {
            m_Skills = new List<string>();
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i] != null)
                {
                    m_Skills.Add(skills[i].Move.Id);
                }
            }
        }

        public int GetSkillCount(string id)
        {
            return m_Skills.FindAll(s => s == id).Count;
        }

		/// <summary>
		/// Removes entries while walking forward; the i-- after RemoveAt rechecks the index the
		/// next item slid into. Example: in [a, x, b] with x unknown, x is removed at i=1, i goes
		/// back to 1, and b is checked next.
		/// </summary>
		public void OnDeserialised(UserProfile user, FighterProfile fighter)
		{
            for (int i = 0; i < m_Skills.Count; i++)
            {
                if(!Data.Instance.Skills.SkillExists(m_Skills[i]))
                {
                    Debug.LogWarning("Removing " + m_Skills[i] + " it no longer exists!\n");
                    m_Skills.RemoveAt(i);
                    i--;
                }
                else if(fighter.Skills.IsLearned(m_Skills[i]) == false)
                {
                    Debug.LogWarning("Removing " + m_Skills[i] + " it is not learnt by " + fighter.Id + "!\n");
                    m_Skills.RemoveAt(i);
                    i--;
                }
            }
		}

        public JsonObject Serialise()
        {
            var dict = new Dictionary<string, JsonObject>()
            {
                {"i", Id.ToJson()},
                {"n", Name.ToJson()},
                {"t", m_TitleId.ToJson()},
            };
            // The skill list is written only when it is non-empty; the title id is always written.
            if (m_Skills.Count > 0)
            {
                dict.Add("s", m_Skills.ToJson());
            }
            return dict.ToJson();
        }

        public void Deserialise(JsonObject json)
        {
            json.Try("i", obj => Id = obj.String, "id");
            json.Try("n", obj => Name = obj.String, "name");
            json.Try("t", obj => m_TitleId = obj.String);
            json.Try("s", obj => m_Skills = obj.ToListString(), "skills");
        }
    }
}
