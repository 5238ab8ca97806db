/*
 * Previews one skill: its name, the secondary effect summary, the unlock text, a row of
 * SkillPreviewItem entries (one per level) and an exp bar with an upgrade button paid in hard
 * currency. SetSkill and Initialise must be called before Show, because Show and the button
 * handlers read m_Skill and m_TopBar. RefreshSkillPanel rebuilds every level-dependent element
 * from the skill's current level and exp; it runs from Show, after a paid upgrade and from the key
 * shortcut in Update.
 */
namespace LanbeTia.Unity.Mmaf {
  // Libraries.
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;

  // Object representing a panel in the game's hud where a player can upgrade skills.
  public class SkillPreviewPanel : HudPanel {

    /* MEMBERS */

    private TopBar                 m_TopBar;
    private List<SkillPreviewItem> m_SkillItems;
    private RectTransform          m_LevelArea;
    private SkillLevelBar          m_LevelBar;
    private RectButton             m_BtnUpgrade;
    private TextStretcher          m_TxtUpgrade;
    private Text                   m_TxtName;
    private Text                   m_TxtSummary;
    private Text                   m_TxtLocked;
    private Text                   m_TxtExp;
    private Cost                   m_UpgradeCost;
    private Skill                  m_Skill;

    /* INTERFACE */

    public event Action GoBack = () => { };

    /* INTERFACE (UNITY) */

    protected override void Awake() {
      base.Awake();
      this.m_LevelArea   = this.m_Transform.FindRect("Level");
      this.m_SkillItems  = this.m_Transform.FindComponents<SkillPreviewItem>("SkillPanel");
      this.m_LevelBar    = this.m_LevelArea.FindComponent<SkillLevelBar>("ExpBar");
      this.m_BtnUpgrade  = this.m_LevelArea.FindComponent<RectButton>("BtnUpgrade");
      this.m_TxtUpgrade  = this.m_LevelArea.FindComponent<TextStretcher>("BtnUpgrade/Cost");
      this.m_TxtName     = this.m_Transform.FindComponent<Text>("TxtName");
      this.m_TxtSummary  = this.m_Transform.FindComponent<Text>("TxtSummary");
      this.m_TxtLocked   = this.m_Transform.FindComponent<Text>("TxtLocked");
      this.m_TxtExp      = this.m_LevelArea.FindComponent<Text>("TxtExp");
    }

    // For quick test-driving purposes only!
    private void Update() {
      if (Input.GetKey(KeyCode.LeftControl)
          && Input.GetKey(KeyCode.LeftAlt)
          && Input.GetKey(KeyCode.KeypadPlus)) {
        // GetKey is true on every frame the keys are held, so one use is added on each of those
        // frames.
        GameState.Fighter.Skills.IncreaseUseCount(this.m_Skill, 1);
        PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
        this.RefreshSkillPanel(() => {
          PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
      }
    }

    /* INTERFACE (HUDPANEL) */

    public override void Show(TransitionDirection direction, Action callback) {
      // Two increments: base.Show and the refresh of the skill items.
      Task task = new Task(2, callback);
      base.Show(direction, task.Increment);
      this.m_TxtName.text = this.m_Skill.Move.Name;
      if (this.m_Skill.HasSecondary()) {
        SecondaryEffect secondary = this.m_Skill.Secondary;
        this.m_TxtSummary.text = string.Format("{0}: {1}", secondary.Name, secondary.GetLongSummary());
      } else {
        this.m_TxtSummary.text = string.Empty;
      }
      this.m_TxtLocked.text = this.m_Skill.Move.GetUnlockText();
      this.RefreshSkillPanel(task.Increment);
    }

    /* METHODS */

    // Method called initialise this panel's top bar.
    public void Initialise(TopBar topBar) {
      this.m_TopBar = topBar;
    }

    // Method called to set the skill shown in this panel.
    public void SetSkill(Skill skill) {
      this.m_Skill = skill;
    }

    // Method called to refresh the skill preview panel.
    private void RefreshSkillPanel(Action callback) {
      // The count equals the number of items, since each item's Initialise gets one increment.
      Task task = new Task(this.m_SkillItems.Count, callback);
      for (int i = 0; i < this.m_SkillItems.Count; i++) {
        // Each item previews a clone set to level i, so the real skill's level is left unchanged.
        Skill modifiedSkill = Skill.Clone(this.m_Skill);
        modifiedSkill.SetLevel(i);
        this.m_SkillItems[i].Initialise(modifiedSkill, task.Increment);
      }
      // The last item stays hidden unless the skill is at level 3 (see the end of this method).
      this.m_SkillItems.Last().Toggle(false);
      int currentLevel = this.m_Skill.GetCurrentLevel();
      int currentExp   = this.m_Skill.GetCurrentExp();
      int maxExp       = this.m_Skill.GetMaxExp();
      // Below level 3 the bar's maximum is the exp for the current level; at level 3 it stays at
      // GetMaxExp.
      if (currentLevel < 3) maxExp = this.m_Skill.GetExpForLevel(currentLevel);
      if (currentLevel < 2) {
        int expToNextLevel = maxExp - currentExp;
        // Upgrades can be bought only below level 2, at 4 hard currency per missing exp point.
        // Example: 300 of 500 exp costs 200 × 4 = 800.
        this.m_UpgradeCost = new Cost(CurrencyType.Hard, expToNextLevel * 4);
      } else {
        this.m_UpgradeCost = null;
      }
      bool skillIsLocked = this.m_Skill.IsLocked();
      // The level area is hidden when the skill is locked or at level 3. At level 2 it shows but
      // has no upgrade button, because the cost is null.
      this.m_LevelArea.SetActive(!skillIsLocked && currentLevel < 3);
      this.m_TxtLocked.SetActive(skillIsLocked);
      this.m_LevelBar.Initialise(this.m_Skill);
      this.m_BtnUpgrade.SetActive(!this.m_Skill.IsLocked() && this.m_UpgradeCost != null);
      if (this.m_UpgradeCost != null) {
        this.m_TxtUpgrade.SetText(this.m_UpgradeCost.Price.ToString("N0"));
      }
      string maxExpStr = maxExp.ToString("N0");
      string currentExpStr = currentExp.ToString("N0");
      this.m_TxtExp.text = string.Format("{0} / {1}", currentExpStr, maxExpStr.Recolour("#ffba08"));
      // The item for the next level wiggles once progress reaches 85%. Example: 430 of 500 exp
      // gives 0.86, so it wiggles. Items above the current level are shown locked.
      int wiggleLevel = this.m_Skill.GetCurrentLevel() + 1;
      for (int i = 0; i < this.m_SkillItems.Count; i++) {
        if (wiggleLevel != i) this.m_SkillItems[i].Wiggle(false);
        this.m_SkillItems[i].ToggleLocked(i > this.m_Skill.GetCurrentLevel());
      }
      // The guard skips the wiggle when the current level is already the last item index.
      if (wiggleLevel <= this.m_SkillItems.Count - 1) {
        float progress = (float)currentExp / (float)maxExp;
        this.m_SkillItems[wiggleLevel].Wiggle(progress >= 0.85f);
      }
      if (this.m_Skill.GetCurrentLevel() == 3) {
        this.m_SkillItems.Last().Toggle(true);
        this.m_SkillItems.Last().Wiggle(false);
      }
    }

    // Methods called to handle various button events.
    public void OnBtnUpgrade(Interaction eventData) {
      // The upgrade button is shown only when RefreshSkillPanel has set a cost, so a cost exists
      // whenever this handler runs.
      if (this.m_UpgradeCost.CanAfford()) {
        this.m_UpgradeCost.Spend();
        this.m_TopBar.UpdateFields();

        // Increase exp to level up skill.
        int initialExp = this.m_Skill.GetCurrentExp();
        int level = this.m_Skill.GetCurrentLevel();
        // Exactly the missing exp for the current level is added. Example: 300 of 500 adds 200
        // uses, which fills the level.
        int maxExp = this.m_Skill.GetExpForLevel(level);
        this.m_SkillItems.ForEach(s => s.Wiggle(false));
        // The analytics event records the price and the level from before the upgrade.
        Singleton<MMAFAnalytics>.Instance.MoveUpgrade(this.m_Skill.Id, this.m_UpgradeCost.Price, level);
        GameState.Fighter.Skills.IncreaseUseCount(this.m_Skill, maxExp - initialExp);
        GameState.SaveToServer(null);
        PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
        this.RefreshSkillPanel(() => {
          PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
      } else {
        CanvasSingleton<Dialogger>.Instance.NotEnoughFunds("a Skill Upgrade", this.m_UpgradeCost.Type, this.m_TopBar);
      }
    }
    public void OnBtnClose(Interaction eventData) {
      // Wiggles are stopped before GoBack is raised, so none keep running after the panel is left.
      this.m_SkillItems.ForEach(s => s.Wiggle(false));
      this.GoBack.AttemptInvoke();
    }
    public void OnBtnHelp(Interaction eventData) {
      Singleton<HelpshiftHandler>.Instance.ShowFaq(HelpshiftFaq.SkillPreview);
    }
  }
}
