/*
 * Keeps a fighter's saved decks and a reference to the active one, and saves the decks as a JSON
 * list. AddDeck names each deck "d" plus the list count at the time it is added. SaveDeck replaces
 * the stored deck that has the same id and makes it active. After a load, Active is the first
 * deck; OnDeserialised cleans every deck and, if the active one isn't valid, rebuilds the first
 * slot by autofill from the fighter.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DeckStateCollection : FighterSaveState
    {
        private List<DeckState> m_Decks;

        /// <summary>
        /// Fills the starting deck with info's skills, lets Deck choose a title, then makes the
        /// state built by Deck the active one.
        /// </summary>
        public DeckStateCollection(FighterInfo info) : this()
        {
            Active.SetSkills(info.Skills);
            var deck = new Deck(Active);
            deck.UpdateDeckTitle();
            Active = deck.CreateDeckState();
        }

        /// <summary>
        /// Starts with one empty deck, named d0, added without saving.
        /// </summary>
        public DeckStateCollection()
        {
            m_Decks = new List<DeckState>();
            var active = new DeckState();
            AddDeck(active, false);
            Active = active;
        }

        public DeckState Active { get; private set; }

        public DeckState AddDeck(DeckState deck, bool save = true)
        {
            // The id comes from the count before the add, so the first deck is d0 and the second
            // d1; any earlier id on the deck is overwritten.
            deck.SetId("d" + m_Decks.Count);
            m_Decks.Add(deck);
            if(save)
            {
                Save();
            }
            return deck;
        }

        public void SetActive(DeckState state, bool save = true)
        {
            Active = state;
            if(save)
            {
                Save();
            }
        }

        public bool IsActiveValid()
        {
            if (Active == null)
            {
                return false;
            }
            return Active.IsValid;
        }

        /// <summary>
        /// Only replaces a stored deck with a matching non-empty id; a state whose id is empty or
        /// unknown is dropped without saving.
        /// </summary>
        public void SaveDeck(Deck deck)
        {
            DeckState state = deck.CreateDeckState();
            int index = m_Decks.FindIndex((DeckState d) => { return d.Id == state.Id; });
            if (string.IsNullOrEmpty(state.Id) == false && index >= 0)
            {
                m_Decks[index] = state;
                Active = state;
                Save();
            }
        }

		public override void OnDeserialised(UserProfile user, FighterProfile fighter)
		{
            base.OnDeserialised(user, fighter);
            // Call OnDeserialised on each deck state - Will fix and invalid detail
            m_Decks.ForEach(d=>d.OnDeserialised(user, fighter));
            // Falls back to an autofilled deck when the active deck doesn't hold exactly 40 skills
            // after cleaning, or when no decks were loaded.
            if (IsActiveValid() == false || m_Decks != null && m_Decks.Count == 0)
            {
                CreateDefaultDeck(fighter);
            }
            else if (Active != null && Active.Id == string.Empty && m_Decks != null && m_Decks.Count > 0)
            {
                // A first deck loaded with an empty id is named d0 and made active without saving.
                m_Decks[0].SetId("d0");
                SetActive(m_Decks[0], false);
            }
		}

        /// <summary>
        /// The new deck reuses the first deck's id, or d0 if there are no decks, is autofilled, and
        /// then takes slot 0. If the list is empty it is appended through AddDeck instead, which
        /// renames it and saves. With a null fighter nothing changes.
        /// </summary>
        private void CreateDefaultDeck(FighterProfile fighter)
        {
            var active = new DeckState();
            if (m_Decks != null && m_Decks.Count > 0)
            {
                active.SetId(m_Decks[0].Id);
            }
            else
            {
                active.SetId("d0");
            }
            if (fighter != null)
            {
                var d = new Deck(active);
                d.Autofill(fighter);
                var s = d.CreateDeckState();
                if (s != null)
                {
                    if (m_Decks != null && m_Decks.Count > 0)
                    {
                        m_Decks[0] = s;
                    }
                    else
                    {
                        AddDeck(s);
                    }
                    SetActive(s, false);
                }
            }
        }
        public override JsonObject SerialiseState()
        {
            return m_Decks.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            // Active is always set to the first loaded deck, because SerialiseState does not store
            // which deck was active.
            m_Decks = json.ToList<DeckState>();
            if (m_Decks.Count > 0)
            {
                Active = m_Decks[0];
            }
        }
    }
}
