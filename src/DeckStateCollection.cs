/*
 * Keeps a fighter's saved decks and the active deck. Ids are assigned when a deck is added, and
 * UpdateDeck replaces a deck with a matching id or else adds it. Each change calls Save, which
 * caches the game state only when this collection is GameState.Fighter.Decks.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using System.Linq;

public class DeckStateCollection : ISerialisable, IDeserialisable
{
    public const int MaxDecks = 9;

    #region Constructor

    public DeckStateCollection()
    {
        Decks = new List<DeckState>();
        // The first active deck is a new empty deck that is not in Decks.
        SetActive(new DeckState());
    }

    #endregion // Constructor

    #region Properties

    public List<DeckState> Decks { get; private set; }
    public DeckState Active { get; private set; }

    #endregion // Properties

    #region Methods

    /// <summary>
    /// The id starts from the current count and skips any id already in use, so it never
    /// repeats an existing id.
    /// </summary>
    public DeckState AddDeck(DeckState deck)
    {
        // E.g. with decks d0 and d2 the count is 2, d2 is taken, so the new deck gets d3.
        int next = Decks.Count;
        while (Decks.Any(obj => obj.Id == "d" + next))
            next++;
        deck.SetId("d" + next);
        Decks.Add(deck);
        Save();
        return deck;
    }

    public void SetActive(DeckState state)
    {
        Active = state;
        Save();
    }

    /// <summary>
    /// An empty id, or one not in the list, sends the deck to AddDeck, which gives it a new id;
    /// adding this way saves twice.
    /// </summary>
    public void UpdateDeck(DeckState deck)
    {
        if (deck.Id != string.Empty)
        {
            int index = Decks.FindIndex(obj => obj.Id == deck.Id);
            if (index >= 0)
            {
                Decks[index] = deck;
            }
            else
            {
                AddDeck(deck);
            }
        }
        else
        {
            AddDeck(deck);
        }

        Save();
    }

    public void Remove(DeckState state)
    {
        var deck = Decks.FindById(state.Id);
        if (deck != null)
        {
            Decks.Remove(deck);
            Save();
        }
    }

    void Save()
    {
        if (GameState.Fighter != null)
            if (GameState.Fighter.Decks != null)
                if (GameState.Fighter.Decks == this)
                    GameState.SaveToCache();
    }

    #endregion // Methods

    #region ISerialisable

    public JsonObject Serialise()
    {
        // Only the deck list is written; Active is neither saved nor changed by Deserialise.
        return Decks.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        Decks = json.ToList<DeckState>();
    }

    #endregion // ISerialisable
}
