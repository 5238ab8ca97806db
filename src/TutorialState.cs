/*
 * Tracks a player's tutorial progress: the stage reached, the dialog event index, which standalone
 * tutorials and onboarding prompts each screen has shown, the deck stage and the finished
 * minigames. Stage changes go through a replay mode: once a stage lower than the stored one is
 * set, further stage changes go to a temporary counter and are not saved, which leaves the saved
 * progress untouched. Most changes save to the game cache, but only when this object is the
 * current user's tutorial. Deserialise fills in stage and completion for saves without a complete
 * flag, and ResetProgress acts on the -1 marker it leaves.
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class TutorialState : ISerialisable, IDeserialisable
{
    public TutorialState()
    {
        m_Standalones = new Dictionary<TutorialArea, int>(0);
        m_Onboardings = new List<OnboardingState>();
        m_Minigames = new List<MinigameType>();

        // Stage None is the start; -1 marks a legacy player whose progress is reset by ResetProgress.
        m_Persistence = (int)TutorialStage.None;
        Complete = false;
        Replay = false;

        EventIndex = 0;
    }

    #region variables

    public static readonly List<string> AudioDialogs = new List<string>();
    public static readonly Dictionary<TutorialArea, int> OnboardingMaxCounts = new Dictionary<TutorialArea, int>
    {
        {TutorialArea.QuickFight, 2 },
        {TutorialArea.SessionSelect, 2 },
        {TutorialArea.TournamentFight, 3 }
    };

    private Dictionary<TutorialArea, int> m_Standalones;
    private List<OnboardingState> m_Onboardings;
    /// <summary>
    /// The saved stage, kept as an int and cast to and from TutorialStage; Deserialise can set it
    /// to -1.
    /// </summary>
    private int m_Persistence;
    /// <summary>
    /// The stage used while Replay is true; it is never serialised.
    /// </summary>
    private int m_TempPersistence;
    private List<MinigameType> m_Minigames;

    #endregion

    #region properties

    public int EventIndex { get; private set; }

    public bool Complete { get; private set; }
    
    public bool Replay { get; set; }

    public DeckStage DeckStage { get; private set; }

    public bool IsDeckComplete
    {
        get { return DeckStage == DeckStage.Complete; }
    }

    #endregion

    #region methods

    public TutorialStage GetPersistence()
    {
        if(Replay == false)
            return (TutorialStage)m_Persistence;
        else
            return (TutorialStage)m_TempPersistence;
    }

    public void IncreasePersistence()
    {
        if(Replay == false)
        {
            m_Persistence++;
            BugsnagWrapper.SetTutorial((TutorialStage)m_Persistence);

            // End Tutorial
            if (m_Persistence == (int)TutorialStage.Complete && Complete == false)
            {
                // These steps run only the first time the stage reaches Complete: analytics,
                // resetting the user's play sessions and setting Complete.
                Singleton<MMAFAnalytics>.Instance.TutorialComplete();
                GameState.User.FirstTime.PlaySessions = 0;
                Complete = true;
            }

            Save();
        }
        else
        {
            // Don't Save - Prevents Player From Receiving Rewards Multiple Times
            m_TempPersistence++;
        }
    }

    public void SetPersistence(int value)
    {
        // A stage below the stored one switches replay on, and nothing here switches it off, so
        // later calls also go to the temporary stage. Example: with 5 stored, SetPersistence(2)
        // sets Replay, keeps 5 saved and sets the temporary stage to 2.
        if (m_Persistence > value)
            Replay = true;

        if(Replay == false)
        {
            m_Persistence = value;
            BugsnagWrapper.SetTutorial((TutorialStage)m_Persistence);
            Save();
        }
        else
        {
            m_TempPersistence = value;
        }
    }

    public void SetPersistence(UserProfile user, TutorialStage stage)
    {
        // This call runs first, so when it switches replay on, the completion branch below is
        // skipped.
        SetPersistence((int)stage);

        // End Tutorial
        if (Replay == false && stage == TutorialStage.Complete && Complete == false)
        {
            Singleton<MMAFAnalytics>.Instance.TutorialComplete();
            user.FirstTime.PlaySessions = 0;
            Complete = true;
            Save();
        }
    }

    public void ResetProgress(UserProfile profile)
    {
        // Only a player marked -1 loses all fighters and restarts at stage None.
        if (m_Persistence == -1)
        {
            profile.Fighters.ForEach(f => profile.RemoveFighter(f.Id));
            profile.ResetActiveId();
            profile.Tutorial.SetPersistence((int)TutorialStage.None);
        }
    }

    //-----------------
    // Standalones
    //-----------------

    public TutorialStandalone GetCurrentStandalone(TutorialArea area)
    {
        return Data.Instance.Tutorial.Standalones[area];
    }

    //-----------------
    // Onboardings
    //-----------------

    public string GetCurrentOnboardingId(TutorialArea area)
    {
        // Find Onboarding Ids For Specific Screen
        List<string> ids = Data.Instance.Tutorial.Onboardings[area].Extract(o => o.Id);

        // Minus Already Removed Ids
        OnboardingState state = GetOnboardingState(area);
        // The ids start as every onboarding defined for the screen, minus those the saved state
        // lists as removed; the first remaining id is the one shown.
        List<string> removed = state.GetRemovedEventIds();
        removed.ForEach(r => ids.Remove(r));

        if (ids.Count > 0)
        {
            // If there's more than Onboardings, Add the first one (for eachs screens)
            state.AddId(ids[0]);

            // Remove Ids from current screen onto follow up screens
            TutorialArea nextArea = Data.Instance.Tutorial.FindOnboarding(ids[0]).NextArea;
            // Showing this onboarding removes the ids that the data lists for its next area and
            // the screens after it.
            RemoveOnboardingIds(nextArea);

            // The screen's count restarts for each new id handed out; the method returns null once
            // every onboarding for the screen is used up.
            state.ResetCount();
            Save();
            return ids[0];
        }

        return null;
    }

    public void RemoveOnboardingIds(TutorialArea area)
    {
        var toRemove = Data.Instance.Tutorial.FindOnboardingsToRemove(area); // Dictionary to be removed from (area onto follow-up screens)

        foreach (TutorialArea a in toRemove.Keys)
        {
            OnboardingState state = GetOnboardingState(a);
            state.RemoveAllIds(toRemove[a]);
        }

        Save();
    }

    public void IncreaseOnboardingCount(TutorialArea area)
    {
        OnboardingState state = GetOnboardingState(area);

        state.IncreaseCount();
        Save();
    }

    public bool HasOnboardingTriggered(TutorialArea area)
    {
        return m_Onboardings.Exists(o => o.Area == area);
    }

    public OnboardingState GetOnboardingState(TutorialArea area)
    {
        // States are created on first request and kept, so HasOnboardingTriggered becomes true as
        // soon as any method asks for an area's state.
        OnboardingState state = m_Onboardings.Find(o => o.Area == area);

        if (state == null)
        {
            // First Seen In Game

            state = new OnboardingState();
            state.Initialise(area);
            m_Onboardings.Add(state);

            return state;
        }
        else
        {
            return state;
        }
    }

    //-----------------
    // Dialog Events
    //-----------------

    public void UpdateEventIndex()
    {
        if(Replay == false)
        {
            // DialogResets is indexed by stage and the index is set one below the entry: with an
            // entry of 4 it becomes 3, so the next IncreaseEventIndex lands on 4.
            EventIndex = Data.Instance.Tutorial.DialogResets[m_Persistence] - 1;
            Save();
        }
        else
        {
            EventIndex = Data.Instance.Tutorial.DialogResets[m_TempPersistence] - 1;
        }
    }

    public void SetEventIndex(int index)
    {
        EventIndex = index;

        if(Replay == false)
            Save();
    }

    public Tutorial GetSpecialEvent(string id)
    {
        return Data.Instance.Tutorial.SpecialEvents.FindById(id);
    }

    public void IncreaseEventIndex()
    {
        // The index stops at Events.Count: with 10 events it can rise to 10 but no further.
        if (EventIndex < Data.Instance.Tutorial.Events.Count)
        {
            EventIndex++;

            if(Replay == false)
                Save();
        }
    }

    //-----------------
    // Deck And Minigames
    //-----------------

    public void SetDeckStage(DeckStage stage)
    {
        DeckStage = stage;
        Save();
    }

    public void CompleteDeck()
    {
        SetDeckStage(DeckStage.Complete);
    }

    public bool IsMinigameFinished(MinigameType type)
    {
        return m_Minigames.Contains(type);
    }

    public void MinigameFinished(MinigameType type)
    {
        if (m_Minigames.Contains(type) == false)
        {
            m_Minigames.Add(type);
            Save();
        }
    }

    //-----------------
    // Utilities
    //-----------------

    public bool IsStandaloneComplete(TutorialArea area)
    {
        int index = GetStandaloneIndex(area);
        // An area counts as complete once its index is above zero; GetStandaloneIndex adds an area
        // it has not seen at 0.
        return index > 0;
    }

    public void IncreaseStandaloneIndex(TutorialArea area)
    {
        // The increment needs an existing entry, which GetStandaloneIndex or ResetStandalones
        // creates; the result is saved only when it is above zero.
        m_Standalones[area]++;

        if (IsStandaloneComplete(area))
            Save();
    }

    //-----------------
    // Debugging
    //-----------------

    public void DebugSetPersistence(TutorialStage persistence)
    {
        Debug.LogError("Debug: Set persistence to - " + persistence.ToString());
        // Writes the stage directly, skipping replay, completion handling and saving, and then
        // recomputes the event index on the current user's tutorial.
        m_Persistence = (int)persistence;

        GameState.User.Tutorial.UpdateEventIndex();
    }

    //-----------------
    // Helper Methods
    //-----------------

    int GetStandaloneIndex(TutorialArea area)
    {
        if (m_Standalones.ContainsKey(area) == false)
            m_Standalones.Add(area, 0);

        return m_Standalones[area];
    }

    public void Save()
    {
        if (GameState.User.Tutorial == this)
           GameState.SaveToCache();
    }

    //-----------------
    // Repeat Tutorial
    //-----------------

    public void ResetStandalones()
    {
        List<TutorialArea> areas = Utilities.GetValues<TutorialArea>();
        for (int i = 0; i < areas.Count; i++)
        {
            // Every TutorialArea value is set to 0, including areas never seen.
            m_Standalones[areas[i]] = 0;
        }
        Save();
    }

    public void ResetOnboardings()
    {
        m_Onboardings.Clear();
        Save();
    }

    #endregion

    #region Serialisation

    public JsonObject Serialise()
    {
        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        dict.Add("index", EventIndex.ToJson());
        dict.Add("persistence", m_Persistence.ToJson());
        dict.Add("standalones", m_Standalones.ToJson());
        dict.Add("onboardings", m_Onboardings.ToJson());
        dict.Add("complete", Complete.ToJson());
        dict.Add("deck", ((int)DeckStage).ToJson());
        // Minigames are stored as their int values and read back as enums.
        dict.Add("minigames", m_Minigames.Extract(m => (int)m).ToJson());

        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        if (json.Contains("index"))
            EventIndex = json["index"].Int;

        // A save without this key keeps the constructor's None, which goes through the branch
        // below if the complete key is also missing.
        if (json.Contains("persistence"))
            m_Persistence = json["persistence"].Int;

        if (json.Contains("standalones"))
            m_Standalones = json["standalones"].ToEnumIntDict<TutorialArea>();

        if (json.Contains("onboardings"))
            m_Onboardings = json["onboardings"].ToList<OnboardingState>();

        if (json.Contains("deck"))
            DeckStage = (DeckStage)json["deck"].Int;

        if (json.Contains("minigames"))
            m_Minigames = json["minigames"].ToListEnum<MinigameType>();

        if(json.Contains("complete"))
        {
            Complete = json["complete"].Boolean;
        }
        else
        {
            //Set Persistence Legacy Players That Have Competed Session One
            if (m_Persistence >= 3)
            {
                // Without a complete flag, a stage of 3 or more counts as finished and jumps to
                // Complete, and anything lower becomes -1: a stored 4 gives Complete, and a stored
                // 2 gives -1.
                m_Persistence = (int)TutorialStage.Complete;
                Complete = true;
            }
            else
            {
                m_Persistence = -1;
                Complete = false;
            }
        }

        BugsnagWrapper.SetTutorial((TutorialStage)m_Persistence);
    }

    #endregion
}
