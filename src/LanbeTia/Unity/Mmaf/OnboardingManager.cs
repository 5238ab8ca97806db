/*
 * Decides when to show one-time coach dialogs. TrySpawnAny tries each OnboardingType in the order
 * GetValues returns them and stops at the first dialog TrySpawn opens. TrySpawn requires the
 * in-memory shown flag to be unset and the per-type condition in CanSpawn to pass. It then opens a
 * narrative coach dialog keyed "onboarding-" plus the lowercased type name and marks that type
 * shown. The Career condition depends on IncreaseLoseCount having recorded losses and the fight
 * node they happened on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
  public class OnboardingManager : PrefabSingleton<OnboardingManager>
  {
    #region Fields

    private const int NicknameLevel = 5;
    private const int MovesUnlocked = 20;
    private const int CareerLosses = 3;
    /// <summary>
    /// TrySpawn indexes this map directly, so it needs an entry for every OnboardingType; Awake
    /// fills it with all enum values.
    /// </summary>
    private Dictionary<OnboardingType, bool> m_AlreadyShown;

    #endregion Fields

    #region Properties

    public FightNode CurrentNode { get; private set; }
    public int LoseCount { get; private set; }

    #endregion Properties

    #region Methods

    #region Unity

    private void Awake()
    {
      m_AlreadyShown = Utilities.FillWithAllEnum<OnboardingType, bool>();
      CurrentNode = null;
      LoseCount = 0;
    }

    #endregion Unity

    public NarrativeDialog TrySpawnAny()
    {
      var values = Utilities.GetValues<OnboardingType>();
      foreach (var value in values)
      {
        var spawn = TrySpawn(value);
        if (spawn != null)
        {
          return spawn;
        }
      }

      return null;
    }

    public void ResetLoseCount()
    {
      CurrentNode = null;
      LoseCount = 0;
    }

    /// <summary>
    /// Losses cycle from 1 to 3. Once the count has reached CareerLosses it is reset before
    /// incrementing, so a fourth loss leaves LoseCount at 1. Each call also records the current
    /// combat node.
    /// </summary>
    public void IncreaseLoseCount()
    {
      if (LoseCount >= CareerLosses)
      {
        ResetLoseCount();
      }

      LoseCount += 1;
      CurrentNode = CombatInfo.Instance.CurrentNode;
    }

    public NarrativeDialog TrySpawn(OnboardingType type)
    {
      if (m_AlreadyShown[type] == false && CanSpawn(type))
      {
        var dialog = Dialogger.Instance.Narrative();
        var suffix = type.ToString().ToLower();
        dialog.InitialiseCoach($"onboarding-{suffix}", null);

        // The type is marked before returning, so later calls return null for it until Awake
        // rebuilds the map.
        m_AlreadyShown[type] = true;
        AddOnboarding(type);
        return dialog;
      }

      return null;
    }

    private bool CanSpawn(OnboardingType type)
    {
      var c = true;
      switch (type)
      {
        case OnboardingType.Nickname:
          {
            var isLvl = GameState.Fighter.State.Level == NicknameLevel;
            var isCurrent = GameState.Fighter.Nickname.CurrentName == "The Rookie";
            var hasSeen = GameState.User.Onboarding.ShownNickname;
            return isLvl && isCurrent && hasSeen == false;
          }

        case OnboardingType.Quest:
          {
            return GameState.User.Quests.HasMaxUnclaimedQuest();
          }

        case OnboardingType.Moves:
          {
            var hasUnlocked = GameState.Fighter.Skills.GetNew().Count >= MovesUnlocked;
            var isComplete = PrefabSingleton<TutorialManager>.Instance.IsDeckComplete();
            // c is always true, so Moves needs at least 20 new skills and a completed deck
            // tutorial.
            return hasUnlocked && isComplete == c;
          }
        case OnboardingType.Career:
          {
            var validLosses = false;
            // A null node after ResetLoseCount, or before any loss, keeps validLosses false and
            // blocks the Career dialog.
            if (CurrentNode != null)
            {
              validLosses = CurrentNode.IsComplete() == false;
            }
            var isNext = Data.Instance.Training.HasAvailableNode();
            var hasMinimumLosses = LoseCount >= CareerLosses;
            return hasMinimumLosses && validLosses && isNext;
          }
      }

      // Types without a case never spawn.
      return false;
    }

    /// <summary>
    /// Only Nickname is persisted on the user profile; the other types rely on the in-memory flag
    /// alone.
    /// </summary>
    private void AddOnboarding(OnboardingType type)
    {
      switch (type)
      {
        case OnboardingType.Nickname:
          GameState.User.Onboarding.CompleteNickname();
          break;
      }
    }

    #endregion Methods
  }
}
