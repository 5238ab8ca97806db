/*
 * Skill browser: tabs choose a discipline, filters choose a category, and selecting a skill plays
 * it on two preview fighters, the player against the team's head coach, repeating every four
 * seconds until deselected. Multi-part steps are joined with Task counters whose final increment
 * runs a callback, so input is only re-enabled once every part has reported back. Tab labels count
 * each discipline's skills flagged as changed, and selecting a skill clears its flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Bundles;

namespace LanbeTia.Unity.Mmaf
{
  public class SkillHud : HudController
  {
    private const Category DefaultFilter = Category.None;

    /// <summary>
    /// A defence preview needs an attacker: these map the defence's first target body part to the
    /// offence skill id played against it, standing here and on the ground below.
    /// </summary>
    private static readonly Dictionary<BodyPart, string> StandingOffence = new Dictionary<BodyPart, string>
    {
      { BodyPart.Head, "m1" },
      { BodyPart.Torso, "m2" },
      { BodyPart.Leg, "m3" }
    };

    private static readonly Dictionary<BodyPart, string> GroundOffence = new Dictionary<BodyPart, string>
    {
      { BodyPart.Head, "m31" },
      { BodyPart.Torso, "m32" },
      { BodyPart.Leg, "m33" }
    };

    /// <summary>
    /// Skills whose camera uses the standing end of the GroundMove path even when the move is not
    /// standing.
    /// </summary>
    private static readonly List<string> SpecialStandingCams = new List<string> { "m621", "m636" };

    private CombatFighterManager m_Fighters;
    private CombatSkillItem m_SelectedCard;
    private SkillTilePanel m_SkillPanel;
    private SkillInfoPanel m_SkillInfo;
    private FilterPanel m_FilterPanel;
    private TabPanel m_TabPanel;
    private Skill m_CurrentSkill;
    private Discipline m_Discipline;
    private Category m_Category;

    protected override object[] TitleArgs { get { return new object[] { m_Discipline.ToLongLocalisedString() }; } }

    protected override void Awake()
    {
      base.Awake();
      string hudType = GetType().Name;
      m_Fighters = MonoSingleton<SceneController>.Instance.Environment.GetCombatCharacters(hudType);
      m_Fighters.SetActive(true);
      m_SelectedCard = GetComponentInChildren<CombatSkillItem>();
      m_SkillPanel = GetComponentInChildren<SkillTilePanel>();
      m_SkillInfo = GetComponentInChildren<SkillInfoPanel>();
      m_FilterPanel = GetComponentInChildren<FilterPanel>();
      m_TabPanel = GetComponentInChildren<TabPanel>();
      m_SkillPanel.Selected += OnSkillSelected;
      m_FilterPanel.Selected += OnFilterSelected;
      m_TabPanel.Selected += OnTabSelected;
    }

    protected override void Start()
    {
      base.Start();
      m_SelectedCard.ToggleInteractable(false);
      BeginScreen();
    }

    /// <summary>
    /// The five increments come from base.BeginScreen, BuildFighters, tab population, skill panel
    /// population and the filter panel; the base is asked not to enable input, as the task does it
    /// at the end.
    /// </summary>
    protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
    {
      Task task = new Task(5, () =>
      {
        MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        callback.AttemptInvoke();
      });

      base.BeginScreen(false, task.Increment);
      BuildFighters(task.Increment);

      TransitionDirection direction = TransitionDirection.Forward;
      List<GameData> discs = GetTabs();
      // The first discipline tab starts selected, so there must be at least one, and its id must
      // parse as a Discipline.
      string firstId = discs[0].Id;
      m_TabPanel.Populate(discs, direction, task.Increment);
      m_TabPanel.SetSelected(firstId);
      m_Discipline = firstId.ParseEnum<Discipline>();
      RefreshSkillPanel(direction, task.Increment);
      RefreshDisciplineCounts();
      m_FilterPanel.Show(direction, task.Increment);
    }

    protected override void LeaveScreen()
    {
      // Stops the repeating preview before leaving for the fighter profile HUD.
      StopAllCoroutines();
      ToScreen<FighterProfileHud>(true, TransitionDirection.Backward);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback)
    {
      // Five parts call back. Forward transitions add two increments by hand, so they count seven.
      Task task = new Task(direction == TransitionDirection.Forward ? 7 : 5, callback);
      base.Transition(type, direction, task.Increment);
      m_FilterPanel.Transition(type, direction, task.Increment);
      m_SkillPanel.Transition(type, direction, task.Increment);
      m_SkillInfo.Transition(type, direction, task.Increment);
      m_TabPanel.Transition(type, direction, task.Increment);
      if (direction == TransitionDirection.Forward)
      {
        task.Increment();
        task.Increment();
      }
    }

    private void RefreshSkillPanel(TransitionDirection direction, System.Action callback)
    {
      // Clearing the skill empties the info panel and card; a running Loop then only stops
      // submission effects, as AttemptPerform ignores null.
      m_CurrentSkill = null;
      List<Skill> skills = Singleton<Data>.Instance.Skills.GetSkills(m_Discipline, m_Category);
      m_SkillPanel.Populate(skills, direction, callback);
      RefreshFilterPanel();
      RefreshSkillInfo();
    }

    private void RefreshFilterPanel()
    {
      List<GameData> items = GetFilters(m_Discipline);
      // Filter labels depend on the localised discipline name, so they are rebuilt per discipline;
      // the selected id is the lowercase category name, matching ids made in CategoryFilter.
      m_FilterPanel.Initialise(items, m_Category.ToString().ToLower());
    }

    private void RefreshDisciplineCounts()
    {
      SkillStateCollection skillState = GameState.Fighter.Skills;
      SkillData skillData = Singleton<Data>.Instance.Skills;
      List<Discipline> disciplines = GetDisciplines();

      foreach (Discipline discipline in disciplines)
      {
        List<Skill> skills = skillData.GetSkills(discipline);
        // Counts skills with a state whose Changed flag is set, e.g. three changed skills show 3,
        // and selecting one calls RemoveChanged before the recount.
        skills = skills.FindAll(s => skillState.GetState(s.Id) != null && skillState.GetState(s.Id).Changed);
        string lbl = discipline.ToString().ToLower();
        m_TabPanel.SetLabelCount(lbl, skills.Count);
      }
    }

    private void RefreshSkillInfo()
    {
      m_SelectedCard.SetActive(m_CurrentSkill != null);
      m_SkillInfo.Initialise(m_CurrentSkill);
      m_SelectedCard.Initialise(m_CurrentSkill);
    }

    public override void OnFighterTap(Interaction eventData)
    {
      m_Fighters.StopRotation();
    }

    public override void OnFighterDrag(Interaction eventData)
    {
      m_Fighters.SetVelocity(eventData.DeltaPos);
    }

    private void BuildFighters(System.Action callback)
    {
      // Waits for both fighters' equipment and the skeleton spawn before averaging the avatar and
      // calling back.
      Task task = new Task(3, () =>
      {
        m_Fighters.SetAverageAvatar();
        callback.AttemptInvoke();
      });

      var headCoach = new FighterProfile(GameState.Fighter.Team.CurrentTeam.HeadCoach);
      m_Fighters.Opponent.SetEquipment(headCoach.Customisation, () =>
      {
        m_Fighters.Opponent.ResetFighter(CagePosition.Standing);
        task.Increment();
      });

      m_Fighters.Player.SetEquipment(GameState.Fighter.Customisation, () =>
      {
        m_Fighters.Player.ResetFighter(CagePosition.Standing);
        task.Increment();
      });

      m_Fighters.SpawnSkeleton(task.Increment);
    }

    private void AttemptPerform(Skill skill, bool firstTime)
    {
      // Any submission effect from the previous run is stopped first.
      PrefabSingleton<EffectManager>.Instance.StopSubmission();

      if (skill != null)
      {
        bool isStanding = skill.Move.Position == CagePosition.Standing;

        // An offence skill fills both move arguments and leaves the last one null; a defence skill
        // is passed with its mapped offence.
        if (skill.Move.Category == Category.Offence)
        {
          m_Fighters.PerformMove(skill, skill, true, 5, null);
        }
        else if (skill.Move.Category == Category.Defence)
        {
          Dictionary<BodyPart, string> parents = isStanding ? StandingOffence : GroundOffence;
          // E.g. a standing defence whose first target is Torso plays "m2"; a target missing from
          // the map throws.
          string offId = parents[skill.Move.Targets[0]];
          Skill off = Singleton<Data>.Instance.Skills.GetSkill(offId);
          m_Fighters.PerformMove(skill, off, true, 5, skill);
        }

        bool setStanding = isStanding;
        if (SpecialStandingCams.Contains(skill.Id)) setStanding = true;
        // The GroundMove path is sampled at the same point for start and end: 0 for standing, 1
        // for ground.
        float sample = setStanding ? 0 : 1;
        MonoSingleton<CameraMan>.Instance.PlayPath("GroundMove", sample, sample);

        // Rotation is reset on the first play only, not on Loop repeats.
        if (firstTime)
        {
          m_Fighters.ResetRotatation();
        }
      }
    }

    private void OnSkillSelected(SkillTile tile)
    {
      // Stops the current Loop so only one repeat chain runs.
      StopAllCoroutines();
      PrefabSingleton<EffectManager>.Instance.StopSubmission();

      // Tapping the current skill again deselects it and returns both fighters and the camera to
      // standing.
      if (m_CurrentSkill != null && m_CurrentSkill.Id == tile.Item.Id)
      {
        m_CurrentSkill = null;
        MonoSingleton<CameraMan>.Instance.PlayPath("GroundMove", 0f, 0f);
        m_Fighters.Player.ResetFighter(CagePosition.Standing);
        m_Fighters.Opponent.ResetFighter(CagePosition.Standing);
        PrefabSingleton<EffectManager>.Instance.StopAllCoroutines();
      }
      else
      {
        m_CurrentSkill = tile.Item;
        AttemptPerform(m_CurrentSkill, true);
        StartCoroutine(Loop());
        // Changed skill no longer needs to be highlighted
        GameState.Fighter.Skills.RemoveChanged(m_CurrentSkill.Id);
      }

      m_SkillPanel.SetSelected(m_CurrentSkill);
      RefreshDisciplineCounts();
      RefreshSkillInfo();
    }

    /// <summary>
    /// Each run waits four seconds, replays whatever m_CurrentSkill holds then and starts the next
    /// run; StopAllCoroutines ends the chain.
    /// </summary>
    private IEnumerator Loop()
    {
      yield return new WaitForSeconds(4f);
      AttemptPerform(m_CurrentSkill, false);
      StartCoroutine(Loop());
    }

    private void OnFilterSelected(GameData filter)
    {
      m_Category = filter.Id.ParseEnum<Category>();
      MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
      RefreshSkillPanel(TransitionDirection.None, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
    }

    private void OnTabSelected(TabTile tab)
    {
      // Tapping the current tab does nothing; a new tab resets the category to None and
      // repopulates the skill panel after it exits.
      if (m_TabPanel.SelectedId != tab.Id)
      {
        m_Category = Category.None;
        m_Discipline = tab.Id.ParseEnum<Discipline>();
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
        m_SkillPanel.Transition(TransitionType.Exit, TransitionDirection.Forward,
          () => RefreshSkillPanel(TransitionDirection.Forward, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true)));
        m_TabPanel.SetSelected(tab.Id);
      }
    }

    private static List<GameData> GetFilters(Discipline discipline)
    {
      List<Category> categories = Utilities.GetValues<Category>();
      // One filter per value from Utilities.GetValues<Category>().
      return categories.Extract(c => CategoryFilter(c, discipline));
    }

    private static GameData CategoryFilter(Category category, Discipline discipline)
    {
      string lbl = category.ToLocalisedString(discipline.ToLocalisedString());
      return new GameData(category.ToString().ToLower(), lbl);
    }

    private static List<Discipline> GetDisciplines()
    {
      return Singleton<Data>.Instance.Training.Disciplines.Extract(d => d.Type);
    }

    private static List<GameData> GetTabs()
    {
      return GetDisciplines().Extract(d => TabFactory.Discipline(d));
    }
  }
}
