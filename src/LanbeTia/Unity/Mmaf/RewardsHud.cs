/*
 * Post-fight rewards screen that records the match and then walks the player through a chain of
 * dialogs. Awake, once the tutorial is complete, adds the player's move counts to skill use and
 * updates fight history. It then gathers levelled skills and unowned rewards, split into currency
 * and non-currency. BeginHud either jumps straight to the gym for quick matches or starts the
 * chain: leaderboard points, experience, non-currency rewards, levelled skills, quests or
 * magazine, currency rewards, then OnComplete. Each new dialog closes the previous one when it
 * opens, so exactly one stays visible between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace LanbeTia.Unity.Mmaf
{
  public class RewardsHud : HudController
  {
    private List<Skill> m_LevelledSkills;
    private List<Reward> m_Rewards;
    private List<Reward> m_CurrencyRewards;
    private List<Reward> m_NonCurrencyRewards;
    private bool m_WasProving;
    protected override bool AllowToast
    {
      get
      {
        return false;
      }
    }

    protected override void Awake()
    {
      base.Awake();
      Match match = Singleton<CombatInfo>.Instance.Match;
      // Match results only count towards skill use and history when a match exists and the
      // tutorial is complete.
      if (match != null && PrefabSingleton<TutorialManager>.Instance.IsComplete())
      {
        match.Stamp.CalculateAllResults();
        Dictionary<Skill, int> myMoves = match.Stamp.PlayerStamp.MoveCount;
        foreach (Skill skill in myMoves.Keys)
        {
          GameState.Fighter.Skills.IncreaseUseCount(skill, myMoves[skill]);
        }
        GameState.Fighter.History.Update(match.Stamp);
      }
      List<SkillState> levelled = GameState.Fighter.Skills.GetLevelled();
      // The levelled skill states have their changed flag turned off here in Awake; the dialogs
      // later use the Skill data looked up by their ids.
      levelled.ForEach(s => s.ToggleChanged(false));
      List<string> ids = levelled.Extract<SkillState, string>(s => s.Id);
      this.m_LevelledSkills = Singleton<Data>.Instance.Skills.GetSkills(ids);
      this.m_Rewards = new List<Reward>();
      // Training gives no fight earnings or node reward. A story win also adds the current node's
      // reward when there is one.
      if (!Singleton<TrainingInfo>.Instance.InTraining)
      {
        this.m_Rewards.Add(RewardFactory.FightEarnings());
        if (Singleton<CombatInfo>.Instance.InStory && Singleton<CombatInfo>.Instance.JustWon)
          this.m_Rewards.AddIfNotNull<Reward>(Singleton<CombatInfo>.Instance.CurrentNode.Reward);
      }
      // Rewards that are already owned are dropped before the split, so they get no dialog. Hard
      // and Soft types go to the currency list, which is shown last, and every other type goes to
      // the non-currency list.
      this.m_Rewards = this.m_Rewards.FindAll(r => !r.IsOwned());
      this.m_CurrencyRewards = this.m_Rewards.FindAll(r => r.Type == RewardType.Hard || r.Type == RewardType.Soft);
      this.m_NonCurrencyRewards = this.m_Rewards.FindAll(r => r.Type != RewardType.Hard && r.Type != RewardType.Soft);
      // Proving status is read in Awake and later decides which leaderboard dialog appears.
      this.m_WasProving = GameState.User.Leaderboard.IsProving;
    }

    public override void BeginHud()
    {
      base.BeginHud();
      PrefabSingleton<AmbianceManager>.Instance.LowerToNoVolume();
      Match match = Singleton<CombatInfo>.Instance.Match;
      if (match != null)
      {
        List<Reward> softs = this.m_Rewards.FindAll(r => r.Type == RewardType.Soft);
        // Analytics receives the sum of all soft-currency reward amounts; for example, earnings of
        // 150 and a soft node reward of 50 report 200.
        int totalEarnings = softs.Sum<Reward>((Func<Reward, int>)(r => r.GetInt()));
        Singleton<MMAFAnalytics>.Instance.FightEnd(match, totalEarnings);
      }
      // Quick matches skip every reward dialog and go straight back to the gym.
      if (match != null && match.Location == GameLocation.Quick)
      {
        this.SwitchEnvironment<GymHud>("GymEnvironment", true, (Dialog) null);
      }
      else
      {
        this.BeginScreen(true, null);
        // The handler is removed after BeginScreen, so the back button does not call OnBtnEscape
        // during the dialog chain.
        PrefabSingleton<ButtonManager>.Instance.BackButton -= this.OnBtnEscape;
        this.ShowLeaderboardPoints();
      }
    }

    protected override void ToScreen(string screen, string camera, TransitionDirection direction)
    {
      base.ToScreen(screen, camera, direction);
      // Leaving for any screen sets the user's status to in-gym and saves to both the cache and
      // the server.
      GameState.User.SetStatus(PlayerStatus.InGym, false);
      GameState.SaveToCache(false);
      GameState.SaveToServer(null);
    }

    private void SpawnTrainingExp(Dialog previous = null)
    {
      TrainingExpDialog training = CanvasSingleton<Dialogger>.Instance.TrainingExp();
      // Gatekeeper sessions initialise and then immediately destroy the training dialog, going
      // straight to player experience with the original previous dialog. Other sessions wait for
      // the training dialog to complete.
      if (!Singleton<TrainingInfo>.Instance.Session.IsGatekeeper)
      {
        if (previous != null)
          training.Opened += previous.Close;
        training.Complete += () => this.SpawnPlayerExp((Dialog) training);
      }
      else
      {
        training.Initialise();
        CanvasSingleton<Dialogger>.Instance.DestroyDialog((Dialog) training);
        this.SpawnPlayerExp(previous);
      }
    }

    private void SpawnPlayerExp(Dialog previous = null)
    {
      PlayerExpDialog player = CanvasSingleton<Dialogger>.Instance.PlayerExp();
      // When the player experience dialog completes, OnExpComplete starts the reward dialogs.
      player.Complete += () => this.OnExpComplete((ExpDialog) player);
      if (previous != null)
        player.Opened += previous.Close;
    }

    private void OnExpComplete(ExpDialog expDialog)
    {
      FighterData data = Singleton<Data>.Instance.Fighter;
      // Rewards for all pending levels are flattened and awarded at once; for example, pending
      // levels 4 and 5 award both levels' reward lists.
      List<int> pendingLevels = GameState.Fighter.State.GetPendingLevels();
      List<List<Reward>> rewardLists = pendingLevels.Extract<int, List<Reward>>(l => data.GetLevelInfo(l).Rewards);
      List<Reward> rewardsToGive = rewardLists.Flatten<Reward>();
      rewardsToGive.ForEach(r => r.Award());
      // Only the first energy reward is reported to analytics, and any later ones are removed from
      // m_Rewards; for example, three energy rewards leave one.
      List<Reward> energies = this.m_Rewards.FindAll(r => r.Type == RewardType.Energy);
      if (energies.Count > 0)
        Singleton<MMAFAnalytics>.Instance.LevelUpEnergy(energies[0].GetInt());
      for (int index = 1; index < energies.Count; ++index)
        this.m_Rewards.Remove(energies[index]);
      this.ShowNonCurrencyReward(0, (Dialog) expDialog);
    }

    private void ShowNonCurrencyReward(int i, Dialog previous)
    {
      // Each dialog's primary button shows the next reward and passes itself on as the dialog to
      // close. Once past the end, or with an empty list, the chain moves on to levelled skills
      // with the last dialog still open.
      if (i < this.m_NonCurrencyRewards.Count)
      {
        RewardDialog rewardDialog = CanvasSingleton<Dialogger>.Instance.Reward();
        rewardDialog.Initialise(this.m_NonCurrencyRewards[i]);
        rewardDialog.Opened += previous.Close;
        rewardDialog.BtnPrimary += () => this.ShowNonCurrencyReward(i + 1, (Dialog) rewardDialog);
      }
      else
        this.ShowLevelledSkills(0, previous);
    }

    private void ShowCurrencyReward(int i, Dialog previous)
    {
      // Currency rewards are the final step; when there are none, OnComplete receives the previous
      // dialog directly.
      if (i < this.m_CurrencyRewards.Count)
      {
        RewardDialog rewardDialog = CanvasSingleton<Dialogger>.Instance.Reward();
        rewardDialog.Initialise(this.m_CurrencyRewards[i]);
        rewardDialog.Opened += previous.Close;
        rewardDialog.BtnPrimary += () => this.ShowCurrencyReward(i + 1, (Dialog) rewardDialog);
      }
      else
        this.OnComplete(previous);
    }

    private void ShowCompletedQuests(Dialog previous)
    {
      // Each quest dialog's button calls GetFirstCompleted again rather than advancing an index.
      QuestState firstCompleted = GameState.User.Quests.GetFirstCompleted();
      if (firstCompleted != null && PrefabSingleton<TutorialManager>.Instance.IsComplete())
      {
        Quest quest = Singleton<Data>.Instance.Quests.GetQuest(firstCompleted.Id);
        RewardDialog rewardDialog = CanvasSingleton<Dialogger>.Instance.Reward();
        rewardDialog.Initialise(quest);
        rewardDialog.Opened += previous.Close;
        rewardDialog.BtnPrimary += () => this.ShowCompletedQuests((Dialog) rewardDialog);
      }
      else if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.TrainingReward)
      {
        Dialog dialog = CanvasSingleton<Dialogger>.Instance.Magazine();
        dialog.Opened += previous.Close;
        dialog.BtnPrimary += () => this.OnComplete(dialog);
      }
      else
        this.ShowCurrencyReward(0, previous);
    }

    private void ShowLevelledSkills(int i, Dialog previous)
    {
      if (i < this.m_LevelledSkills.Count)
      {
        SkillLevelDialog skillLevelDialog = CanvasSingleton<Dialogger>.Instance.SkillLevel();
        skillLevelDialog.Initialise(this.m_LevelledSkills[i]);
        skillLevelDialog.Opened += previous.Close;
        skillLevelDialog.BtnPrimary += () => this.ShowLevelledSkills(i + 1, (Dialog) skillLevelDialog);
      }
      else
        this.ShowCompletedQuests(previous);
    }

    private void ShowLeaderboardPoints()
    {
      Match match = Singleton<CombatInfo>.Instance.Match;
      // Without a leaderboard-legal match, the chain starts with no previous dialog to close.
      if (match != null && match.IsLeaderboardLegal())
      {
        if (this.m_WasProving)
        {
          RankingProvingDialog rankingProvingDialog = CanvasSingleton<Dialogger>.Instance.RankingProving();
          rankingProvingDialog.BtnPrimary += () => this.OnLeaderboardPointsShown((Dialog) rankingProvingDialog);
        }
        else
        {
          RankingPointsDialog rankingPointsDialog = CanvasSingleton<Dialogger>.Instance.RankingPoints();
          rankingPointsDialog.Initialise(Singleton<CombatInfo>.Instance.JustWon);
          rankingPointsDialog.BtnPrimary += () => this.OnLeaderboardPointsShown((Dialog) rankingPointsDialog);
          // The formula's pending and old scores are zeroed only on the non-proving path, after
          // the points dialog has been initialised.
          RewardFormula.PendingScore = 0;
          RewardFormula.OldScore = 0;
        }
      }
      else
        this.OnLeaderboardPointsShown((Dialog) null);
    }

    private void OnLeaderboardPointsShown(Dialog previous)
    {
      if (Singleton<TrainingInfo>.Instance.InTraining)
      {
        this.SpawnTrainingExp(previous);
      }
      else
      {
        this.SpawnPlayerExp(previous);
      }
    }

    private void OnComplete(Dialog lastDialog)
    {
      this.SetActive<RewardsHud>(true);
      bool isDeckComplete = PrefabSingleton<TutorialManager>.Instance.IsDeckComplete();
      TutorialStage stage = PrefabSingleton<TutorialManager>.Instance.GetStage();
      // The tutorial stage advances: ChooseDisciplines moves to TrainingFight, and TrainingReward
      // moves to CareerFight. The checks below still use the stage value read before these
      // changes.
      if (stage == TutorialStage.ChooseDisciplines)
        PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.TrainingFight);
      else if (stage == TutorialStage.TrainingReward)
      {
        Singleton<MMAFAnalytics>.Instance.Tutorial("fight3Complete:True");
        PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.CareerFight);
      }
      // During fighter creation, the return path is set to this HUD, and the tutorial gym opens
      // once the last dialog has closed.
      if (stage == TutorialStage.CreateFighter)
      {
        MonoSingleton<SceneController>.Instance.SetLastPath<RewardsHud>();
        PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.IntroFight);
        lastDialog.Close();
        lastDialog.Closed += () => this.ToScreen<TutorialGymHud>(true, TransitionDirection.Forward);
      }
      else if (this.m_LevelledSkills.Count > 0 && !isDeckComplete)
      {
        this.SpawnDeckSpecial(() =>
        {
          if (Singleton<TrainingInfo>.Instance.InTraining)
          {
            lastDialog.Close();
            lastDialog.Closed += () => this.ToScreen<DeckHud>(true, TransitionDirection.Forward);
          }
          else
            this.SwitchEnvironment<DeckHud>("GymEnvironment", (bool)lastDialog, (Dialog)null);
        });
      }
      else if (Singleton<TrainingInfo>.Instance.InTraining)
      {
        lastDialog.Close();
        lastDialog.Closed += () =>
        {
          this.ToScreen<SessionSelectHud>(false, TransitionDirection.Forward);
          MonoSingleton<SceneController>.Instance.SetLastPath<SessionSelectHud>();
        };
      }
      else if (Singleton<CombatInfo>.Instance.InStory)
      {
        // CloseDialogOnLoad is switched off before the story switch, and SwitchEnvironment calls
        // OnClosed on the last dialog itself.
        MonoSingleton<SceneController>.Instance.CloseDialogOnLoad = false;
        this.SwitchEnvironment<StoryHud>("VoidEnvironment", false, lastDialog);
      }
      else if (Singleton<CombatInfo>.Instance.Match.Location == GameLocation.RankedQuick)
      {
        // Ranked quick, ranked and any other location all return to the gym with the camera
        // enabled.
        this.SwitchEnvironment<GymHud>("GymEnvironment", true, lastDialog);
      }
      else if (Singleton<CombatInfo>.Instance.Match.Location == GameLocation.Ranked)
      {
        this.SwitchEnvironment<GymHud>("GymEnvironment", true, lastDialog);
      }
      else
      {
        this.SwitchEnvironment<GymHud>("GymEnvironment", true, lastDialog);
      }
      // Combat info is cleared on every path once the next screen has been requested.
      Singleton<CombatInfo>.Instance.Clear();
    }

    private void SpawnDeckSpecial(Action callback)
    {
      TutorialDialog tutorialDialog = PrefabSingleton<TutorialManager>.Instance.Special("tse7", false, false);
      tutorialDialog.Closed += callback;
    }

    private void SwitchEnvironment<T>(string environment, bool doCamera, Dialog lastDialog = null) where T : HudController
    {
      // After the environment transition, the last dialog's OnClosed runs before the target screen
      // is shown.
      this.ToEnvironment(environment, TransitionDirection.Forward, () =>
      {
        if (lastDialog != null)
          lastDialog.OnClosed();
        this.ToScreen<T>(doCamera, TransitionDirection.Forward);
      }, true);
    }
  }
}
