/*
 * Front end for tutorial progress and its on-screen aids. It reads and writes the stage, deck
 * stage and event index on GameState.User.Tutorial. It opens tutorial dialogs through Event, which
 * Special, Standalone and Onboarding all funnel into. It spawns pointing-hand prefabs and UI
 * effects and tracks them in lists, so KillHands and StopFx can tear them down later. The button
 * manager tag is saved before the settings dialog opens and restored when it closes, but only
 * while the tutorial is incomplete or a training replay is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
  public class TutorialManager : PrefabSingleton<TutorialManager>
  {
    #region Fields

    public const string Tag = "Tutorial";
    [SerializeField]
    private List<GameObject> m_HandPrefabs;
    [SerializeField]
    private List<GameObject> m_FxPrefabs;

    /// <summary>
    /// Awake adds one list per TutorialFxType, so PlayFx and StopFx index it without checking for
    /// the key.
    /// </summary>
    private Dictionary<TutorialFxType, List<UiEffect>> m_ActiveFx;
    private List<TutorialHandController> m_ActiveHands;

    /// <summary>
    /// Starts as a no-op. KillHands with reset, and callbacks stored by SetHandsClosed with reset,
    /// set it to null.
    /// </summary>
    private Action m_HandsClosed = () => { };

    /// <summary>
    /// Written by SetPreviousTag and read back by SetButtonManagerTag, both under the same
    /// condition.
    /// </summary>
    private string m_PreviousTag;

    #endregion Fields

    #region Methods

    #region Unity

    private void Awake()
    {
      m_ActiveFx = new Dictionary<TutorialFxType, List<UiEffect>>();
      var types = Utilities.GetValues<TutorialFxType>();
      types.ForEach(f => m_ActiveFx.Add(f, new List<UiEffect>()));

      m_ActiveHands = new List<TutorialHandController>();
    }

    #endregion Unity

    public bool IsComplete()
    {
      return IsComplete(GameState.User);
    }

    public bool IsComplete(UserProfile user)
    {
      // A null user or null tutorial counts as incomplete.
      return user != null && user.Tutorial != null && user.Tutorial.Complete;
    }

    public bool IsDeckComplete()
    {
      return GameState.User.Tutorial.IsDeckComplete;
    }

    public bool CanShowDeckTutorial()
    {
      var flow = true;
      return IsDeckComplete() == false && GameState.Fighter.Skills.IsDeckUnlocked() == flow;
    }

    public TutorialStage GetStage()
    {
      // A completed tutorial reports Complete whatever stage was persisted.
      if (IsComplete())
      {
        return TutorialStage.Complete;
      }

      return GameState.User.Tutorial.GetPersistence();
    }

    public void SetStage(TutorialStage stage)
    {
      GameState.User.Tutorial.SetPersistence(GameState.User, stage);
    }

    public DeckStage GetDeckStage()
    {
      return GameState.User.Tutorial.DeckStage;
    }

    public void SetDeckStage(DeckStage stage)
    {
      GameState.User.Tutorial.SetDeckStage(stage);
    }

    public void SetEventFromId(string id)
    {
      var target = Data.Instance.Tutorial.FindEvent(id);
      int index = Data.Instance.Tutorial.Events.IndexOf(target);
      GameState.User.Tutorial.SetEventIndex(index);
    }

    public void CompleteDeck()
    {
      GameState.User.Tutorial.CompleteDeck();
    }

    /// <summary>
    /// True only when a session exists, has no previous session, its rank belt is White and the
    /// main tutorial is complete.
    /// </summary>
    public bool IsTrainingReplay()
    {
      var session = Singleton<TrainingInfo>.Instance.Session;
      if (session != null)
      {
        bool isTrainingRank = session.Rank.Belt == DisciplineBelt.White;
        return session.Prev == null && IsComplete() && isTrainingRank;
      }

      return false;
    }

    public void OnBtnBack(Action onQuit)
    {
      // Acts as a toggle: an open OptionsDialog is closed; otherwise the tutorial settings dialog
      // opens.
      var openDialog = Dialogger.Instance.ActiveDialog as OptionsDialog;
      if (openDialog == null)
      {
        SetPreviousTag();
        var dialog = Dialogger.Instance.TutorialSettings();
        // An ordinary close restores the saved tag and calls Audio.PauseAll(true).
        dialog.Closed += SetButtonManagerTag;
        dialog.Closed += () => { Audio.Instance.PauseAll(true); };

        // Quitting stops voice audio and detaches the tag restore so the saved tag is not
        // reapplied. It attaches onQuit, so the close then runs the pause handler and onQuit.
        dialog.BtnPrimary += () =>
        {
          Audio.Instance.StopAllSounds(Audio.Type.Voice);
          dialog.Closed -= SetButtonManagerTag;
          dialog.Closed += onQuit;
          dialog.Close();
        };
      }
      else
      {
        openDialog.Close();
      }
    }

    public TutorialHandController Hand(string id, RectButton overrideButton = null, params string[] formatNames)
    {
      // An unknown id returns null.
      var hand = Data.Instance.Tutorial.Hands.Find(h => h.Id == id);
      if (hand != null)
      {
        // Each button path's placeholder is filled with the format name at the same index, and
        // paths past the supplied names get an empty string. With names ["Slot2"] and paths
        // "Deck/{0}/Btn", "Deck/{0}/Icon", the results are "Deck/Slot2/Btn" and "Deck//Icon". The
        // parent path always uses the first name.
        if (formatNames.Length > 0)
        {
          var buttons = hand.ButtonPaths;
          for (int i = 0; i < buttons.Count; i++)
          {
            var format = i < formatNames.Length ? formatNames[i] : string.Empty;
            buttons[i] = string.Format(buttons[i], format);
          }

          hand.SetButtonNames(buttons);
          var parent = string.Format(hand.ParentPath(), formatNames[0]);
          hand.SetParentPath(parent);
        }

        var cloned = GetHandClone(hand.Type);
        cloned.Initialise(hand, overrideButton);
        // Tracked so KillHands can close it.
        m_ActiveHands.Add(cloned);

        return cloned;
      }

      return null;
    }

    public TutorialDialog Event(bool isCombat = false, Tutorial data = null, Action callback = null)
    {
      var dialog = Dialogger.Instance.Tutorial(isCombat);
      // With no data, the entry at the user's current event index is shown. The index is advanced
      // on every call, including the Special, Standalone and Onboarding paths that pass their own
      // data.
      data = data ?? Data.Instance.Tutorial.Events[GameState.User.Tutorial.EventIndex];
      // Input stays off until the dialog's initialise callback runs. It is turned off again while
      // closing and back on once closed.
      ButtonManager.Instance.ToggleInput(false);
      dialog.Initialise(data, () =>
              {
                ButtonManager.Instance.ToggleInput(true);
                callback.AttemptInvoke();
              });

      dialog.Closing += () => { ButtonManager.Instance.ToggleInput(false); };
      dialog.Closed += () => { ButtonManager.Instance.ToggleInput(true); };
      GameState.User.Tutorial.IncreaseEventIndex();

      return dialog;
    }

    public TutorialDialog Special(string id, bool isCombat = false, bool pauseTime = false)
    {
      var data = GameState.User.Tutorial.GetSpecialEvent(id);
      var dialog = Event(isCombat, data, null);
      if (pauseTime)
      {
        // Game time freezes once the dialog opens and resumes as soon as closing begins.
        dialog.Opened += () => { Time.timeScale = 0; };
        dialog.Closing += () => { Time.timeScale = 1; };
      }

      return dialog;
    }

    public TutorialDialog Standalone(TutorialArea area, Action callback = null)
    {
      // Only shown after the main tutorial, and only while this area's standalone sequence is
      // unfinished; otherwise returns null.
      if (IsComplete() && GameState.User.Tutorial.IsStandaloneComplete(area) == false)
      {
        var data = GameState.User.Tutorial.GetCurrentStandalone(area);
        return Event(false, data, callback);
      }

      return null;
    }

    public TutorialDialog Onboarding(TutorialArea area, Action callback = null)
    {
      if (IsComplete())
      {
        var state = GameState.User.Tutorial.GetOnboardingState(area);
        if (state.IsComplete)
        {
          var id = GameState.User.Tutorial.GetCurrentOnboardingId(area);
          if (id != null)
          {
            var onboarding = Data.Instance.Tutorial.FindOnboarding(id);
            return Event(false, onboarding, callback);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Null checks skip hands already destroyed. The list is always cleared, and reset also drops
    /// the pending hands-closed callback.
    /// </summary>
    public void KillHands(bool reset = true)
    {
      m_ActiveHands.ForEach(h =>
      {
        if (h != null)
        {
          h.Close();
        }
      });
      m_ActiveHands.Clear();

      if (reset)
      {
        m_HandsClosed = null;
      }
    }

    /// <summary>
    /// Keeps the callback, closes the hands, then invokes it.
    /// </summary>
    public void CloseHands()
    {
      KillHands(false);
      m_HandsClosed.AttemptInvoke();
    }

    /// <summary>
    /// With reset, the wrapper clears itself after running once, so a later CloseHands does not
    /// call it again.
    /// </summary>
    public void SetHandsClosed(Action callback, bool reset = true)
    {
      m_HandsClosed = () =>
              {
                callback.AttemptInvoke();
                if (reset)
                {
                  m_HandsClosed = null;
                }
              };
    }

    public void PlayFx(TutorialFx fx, bool stopOnComplete = false, params object[] formats)
    {
      if (fx != null)
      {
        // The prefab is found by name: a type named X looks for "FxTutorialX".
        var obj = m_FxPrefabs.Find(f => f.name == "FxTutorial" + fx.Type);
        if (obj != null)
        {
          // GetRoot gives null for root types other than Hud and Dialog.
          var parent = GetRoot(fx.Root);
          var path = string.Format(fx.Path, formats);
          var position = parent.FindRect(path);
          if (position != null)
          {
            var cloned = Utilities.Clone<UiEffect>(obj, position);
            if (cloned != null)
            {
              m_ActiveFx[fx.Type].Add(cloned);
              // With stopOnComplete, finishing playback stops and destroys every active effect of
              // this type, not just this one.
              cloned.Play(() =>
              {
                if (stopOnComplete)
                {
                  StopFx(fx.Type);
                }
              });
            }
          }
          else
          {
            Debug.LogError("Could not find path for Tutorial Fx at: " + fx.Path);
          }
        }
      }
    }

    public void PlayFx(string fxId, bool stopOnComplete = false)
    {
      // An unknown id does nothing. This overload passes no format arguments.
      var fx = Data.Instance.Tutorial.Fx.Find(e => e.Id == fxId);
      if (fx != null)
      {
        PlayFx(fx, stopOnComplete);
      }
    }

    public void StopFx(TutorialFxType fxType)
    {
      foreach (var fx in m_ActiveFx[fxType])
      {
        // Entries already destroyed are skipped; the list is cleared afterwards either way.
        if (fx != null && fx.gameObject != null)
        {
          fx.Stop();
          Destroy(fx.gameObject);
        }
      }
      m_ActiveFx[fxType].Clear();
    }

    public void SetButtonManagerTag()
    {
      if (IsComplete() == false || IsTrainingReplay())
      {
        ButtonManager.Instance.SetCurrentTag(m_PreviousTag);
      }
    }

    public void SetPreviousTag()
    {
      if (IsComplete() == false || IsTrainingReplay())
      {
        m_PreviousTag = ButtonManager.Instance.Tag;
      }
    }

    private TutorialHandController GetHandClone(TutorialHandType type)
    {
      var name = "FxTutorialHand" + type;
      var target = m_HandPrefabs.Find(h => h.name == name);
      // A missing prefab is logged and the first hand prefab is used instead.
      if (target == null)
      {
        Debug.LogError("Could not find hand prefab: " + name);
        target = m_HandPrefabs[0];
      }

      return Utilities.Clone<TutorialHandController>(target);
    }

    private Transform GetRoot(TutorialPathType root)
    {
      switch (root)
      {
        case TutorialPathType.Hud:
          return SceneController.Instance.Hud.transform;

        case TutorialPathType.Dialog:
          return Dialogger.Instance.transform;
      }

      return null;
    }

    #endregion Methods
  }
}
