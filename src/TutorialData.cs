/*
 * Tutorial content: regular and special tutorial events, onboarding events that lead to a next
 * area, and standalone tutorials, each with announcer placement and dialog layout. OnEnable groups
 * standalones and onboardings by area and collects the numeric ids of events that raise
 * persistence. The finders look entries up by id or by area.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// An onboarding event also names the tutorial area it leads to, which FindOnboardingsToRemove
/// matches on.
/// </summary>
[Serializable]
public class OnboardingEvent : TutorialStandalone {
    [SerializeField] private TutorialArea m_NextArea = default(TutorialArea);

    public TutorialArea NextArea {
        get { return m_NextArea; }
    }
}

/// <summary>
/// Shared fields for one tutorial step: dialog layout, announcer choice, side and position, and
/// arrow height.
/// </summary>
[Serializable]
public class Tutorial : IGameData {
    
    [SerializeField] protected string m_Id = null;
    [SerializeField] protected TutorialDialogInfo m_Dialog = null;
    [SerializeField] protected string m_Text = null;
    [SerializeField] private TutorialAnnouncer m_Announcer = default(TutorialAnnouncer);
    [SerializeField] private bool m_IsLeft = false;
    [SerializeField] private Vector2 m_AnnouncerPosition = Vector2.zero;
    [SerializeField] protected float m_ArrowHeight = 0f;

    public string Id {
        get { return m_Id; }
    }

    public TutorialDialogInfo Dialog {
        get { return m_Dialog; }
    }

    /// <summary>
    /// The key is the lowercased runtime type name, then -text-, then the id. An OnboardingEvent
    /// with id x uses onboardingevent-text-x.
    /// </summary>
    public string BodyText {
        get {
            var subtype = GetType().Name.ToLower();
            var key = subtype + "-text-" + Id;
            return Localiser.Instance.Localise(key);
        }
    }

    public TutorialAnnouncer Announcer {
        get { return m_Announcer; }
    }

    public bool IsLeft {
        get { return m_IsLeft; }
    }

    public Vector2 AnnouncerPosition {
        get { return m_AnnouncerPosition; }
    }

    public float ArrowHeight {
        get { return m_ArrowHeight; }
    }
}

public class TutorialData : ScriptableObject {

    [SerializeField] private List<TutorialEvent> m_Events = null;

    [SerializeField] private List<TutorialEvent> m_SpecialEvents = null;

    [SerializeField] private List<OnboardingEvent> m_OnboardingEvents = null;

    [SerializeField] private List<TutorialStandalone> m_Standalones = null;

    public List<TutorialEvent> Events {
        get { return m_Events.Clone(); }
    }

    public List<TutorialEvent> SpecialEvents {
        get { return m_SpecialEvents.Clone(); }
    }

    public Dictionary<TutorialArea, List<OnboardingEvent>> Onboardings {
        get; private set;
    }

    public Dictionary<TutorialArea, List<TutorialStandalone>> Standalones {
        get; private set;
    }

    public List<int> DialogResets {
        get; private set;
    }

    /// <summary>
    /// The dictionaries and list are rebuilt on each enable, so grouping starts empty.
    /// SetDialogResets must run after DialogResets is created.
    /// </summary>
    private void OnEnable() {
        Standalones = new Dictionary<TutorialArea, List<TutorialStandalone>>();
        Onboardings = new Dictionary<TutorialArea, List<OnboardingEvent>>();
        DialogResets = new List<int>();
        m_Standalones.Clone().ForEach(s => AddStandalone(s));
        m_OnboardingEvents.Clone().ForEach(s => AddOnboarding(s));
        SetDialogResets();
    }

    /// <summary>
    /// Appends to the area's list, creating that list the first time the area appears; onboardings
    /// are grouped the same way below.
    /// </summary>
    private void AddStandalone(TutorialStandalone standalone) {
        var area = standalone.Area;
        if (Standalones.ContainsKey(area)) {
            Standalones[area].Add(standalone);
        } else {
            Standalones.Add(area, new List<TutorialStandalone> { standalone });
        }
    }

    private void AddOnboarding(OnboardingEvent onboarding) {
        var area = onboarding.Area;
        if (Onboardings.ContainsKey(area)) {
            Onboardings[area].Add(onboarding);
        } else {
            Onboardings.Add(area, new List<OnboardingEvent> { onboarding });
        }
    }

    /// <summary>
    /// Takes the text after the first e in each id as the number: e12 splits into an empty string
    /// and 12, giving 12. An id with no e, or with non-digit text after it, throws. The method
    /// appends, so calling it again repeats the ids.
    /// </summary>
    public void SetDialogResets() {
        var events = Events.FindAll(e => e.IncreasePersistence == true);
        var ids = events.Extract(e => int.Parse(e.Id.Split('e')[1]));
        DialogResets.AddRange(ids);
    }

    public OnboardingEvent FindOnboarding(string id) {
        return m_OnboardingEvents.FindById(id);
    }
    
    /// <summary>
    /// Finds the onboardings whose NextArea is the given area and groups their ids by the area each
    /// one belongs to.
    /// </summary>
    public Dictionary<TutorialArea, List<string>> FindOnboardingsToRemove(TutorialArea area) {
        var dictionary = new Dictionary<TutorialArea, List<string>>();
        var valid = m_OnboardingEvents.FindAll(o => o.NextArea == area);
        for (int i = 0; i < valid.Count; i++) {
            if (!dictionary.ContainsKey(valid[i].Area)) {
                dictionary.Add(valid[i].Area, new List<string> { valid[i].Id });
            } else {
                dictionary[valid[i].Area].Add(valid[i].Id);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Searches the regular events followed by the special ones in one combined list.
    /// </summary>
    public TutorialEvent FindTutorialEvent(string id) {
        var allEvents = this.Events;
        allEvents.AddRange(this.SpecialEvents);
        return allEvents.FindById(id);
    }

    /// <summary>
    /// True only when the active dialog is a TutorialEventDialog whose data id is among the special
    /// events.
    /// </summary>
    public bool IsEventSpecial() {
        var dialog = Dialogger.Instance.ActiveDialog as TutorialEventDialog;
        if (dialog != null) {
            return m_SpecialEvents.FindById(dialog.Data.Id) != null;
        }
        return false;
    }
}

/// <summary>
/// Screen layout for a tutorial dialog: position, width and anchors, exposed read-only.
/// </summary>
[Serializable]
public class TutorialDialogInfo {

    [SerializeField] private Vector2 m_DialogPosition = Vector2.zero;
    [SerializeField] private float m_DialogWidth = 0f;
    [SerializeField] private Vector2 m_AnchorMin = Vector2.zero;
    [SerializeField] private Vector2 m_AnchorMax = Vector2.zero;

    public Vector2 Position {
        get { return m_DialogPosition; }
    }

    public float Width {
        get { return m_DialogWidth; }
    }

    public Vector2 AnchorMin {
        get { return m_AnchorMin; }
    }

    public Vector2 AnchorMax {
        get { return m_AnchorMax; }
    }
}
