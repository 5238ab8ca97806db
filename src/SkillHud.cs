/*
 * A skill-browsing screen that lists the skills of one discipline, optionally narrowed to a
 * category, and makes the two scene fighters act out whichever skill is selected. Awake looks up
 * the fighter pair and the child panels and subscribes to their selection events. Start then calls
 * BeginScreen, which keeps input off until five parts report ready. Tab and filter choices write
 * m_Discipline and m_Category and then rebuild the skill list. Picking a skill sets
 * m_CurrentSkill, plays it straight away and replays it on a coroutine every four seconds until
 * the selection changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Debug = UnityEngine.Debug;

public class SkillHud : HudController
{
  const Category DefaultFilter = Category.None;

  /// <summary>
  /// Maps the first target body part of a defensive skill to the id of the attacking skill the
  /// opponent throws for a standing move; GroundOffence below is the same for any other position.
  /// </summary>
  static readonly Dictionary<BodyPart, string> StandingOffence = new Dictionary<BodyPart, string>
  {
    { BodyPart.Head, "m1" },
    { BodyPart.Torso, "m2" },
    { BodyPart.Leg, "m3" },
  };
  static readonly Dictionary<BodyPart, string> GroundOffence = new Dictionary<BodyPart, string>
  {
    { BodyPart.Head, "m31" },
    { BodyPart.Torso, "m32" },
    { BodyPart.Leg, "m33" },
  };

  /// <summary>
  /// Skill ids that get the standing camera value (0) even when their move is not standing.
  /// </summary>
  static readonly List<string> SpecialStandingCams = new List<string>()
  {
    "m621",
    "m636",
  };

  CombatFighterManager m_Fighters;

  CombatSkillItem m_SelectedCard;
  SkillTilePanel m_SkillPanel;
  SkillInfoPanel m_SkillInfo;

  FilterPanel m_FilterPanel;
  TabPanel m_TabPanel;

  Skill m_CurrentSkill;

  Discipline m_Discipline;
  Category m_Category;

  /// <summary>
  /// The screen title is filled with the long localised name of the current discipline.
  /// </summary>
  protected override object[] TitleArgs
  {
    get
    {
      return new object[] { StringExtensions.ToLongLocalisedString(m_Discipline) };
    }
  }

// * Unity* //

  protected override void Awake()
  {
    base.Awake();

    var name = GetType().Name;

    // The combat pair is fetched by this class's runtime type name and made visible for the whole
    // screen.
    m_Fighters = MonoSingleton<SceneManager>.Instance.Environment.GetCombatCharacters(name);
    m_Fighters.SetActive(true);

    m_SelectedCard = GetComponentInChildren<CombatSkillItem>();
    m_SkillPanel = GetComponentInChildren<SkillTilePanel>();
    m_SkillInfo = GetComponentInChildren<SkillInfoPanel>();
    m_FilterPanel = GetComponentInChildren<FilterPanel>();
    m_TabPanel = GetComponentInChildren<TabPanel>();

    // These handlers stay attached for the object's lifetime, so each selection event goes
    // straight into the refresh methods below.
    m_SkillPanel.Selected += OnSkillSelected;
    m_FilterPanel.Selected += OnFilterSelected;

    m_TabPanel.Selected += OnTabSelected;
  }

  protected override void Start()
  {
    base.Start();
    // The selected-skill card is display-only on this screen.
    m_SelectedCard.ToggleInteractable(false);

    BeginScreen();
  }

  protected override void BeginScreen(bool enableInput = true, Action callback = null)
  {
    // Five Increment callbacks are handed out below: base screen, fighters, tab panel, skill panel
    // and filter panel. Input comes back only after all of them, then the caller's callback runs.
    var task = new Task(5, delegate
    {
      MonoSingleton<ButtonManager>.Instance.ToggleInput(true);

      callback.AttemptInvoke();
    });

    // Input stays off during the base transition; the Task above turns it back on.
    base.BeginScreen(false, task.Increment);

    BuildFighters(task.Increment);

    var transition = TransitionDirection.Forward;
    var tabs = GetTabs();

    var firstTab = tabs[0].Id;
    m_TabPanel.Populate(tabs, transition, task.Increment);
    // The first tab starts selected and its id is parsed back into the Discipline that drives the
    // skill query.
    m_TabPanel.SetSelected(firstTab);

    m_Discipline = firstTab.ParseEnum<Discipline>(true);

    RefreshSkillPanel(transition, task.Increment);
    RefreshDisciplineCounts();

    m_FilterPanel.Show(transition, task.Increment);
  }
  protected override void LeaveScreen()
  {
    // Stops the replay loop so no move fires after leaving.
    StopAllCoroutines();
    this.ToScreen<FighterProfileHud>(true, TransitionDirection.Backward);
  }
  public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
  {
    // Five components report; a forward transition adds two increments by hand, so it counts
    // seven.
    var task = new Task(direction == TransitionDirection.Forward ? 7 : 5, callback);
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

  // * Panel Updaters * //

  void RefreshSkillPanel(TransitionDirection direction, Action callback)
  {
    // Clearing the selection first makes RefreshSkillInfo hide the info panel and card, since a
    // skill from the old list may not be in the new one.
    m_CurrentSkill = null;
    var skills = Singleton<Data>.Instance.Skills.GetSkills(m_Discipline, m_Category);

    m_SkillPanel.Populate(skills, direction, callback);

    RefreshFilterPanel();
    RefreshSkillInfo();
  }
  void RefreshFilterPanel()
  {
    var filters = GetFilters(m_Discipline);
    // The lower-cased category name matches the filter ids built in CategoryFilter, so the current
    // category shows as selected (None after a tab change).
    m_FilterPanel.Initialise(filters, m_Category.ToString().ToLower());
  }
  /// <summary>
  /// Each tab label shows how many skills of that discipline are flagged as changed in the
  /// fighter's skill state. OnSkillSelected clears the flag for a viewed skill, so a tab reading 3
  /// drops to 2 after one of them is opened.
  /// </summary>
  void RefreshDisciplineCounts()
  {
    var skillState = GameState.Fighter.Skills;
    var skillData = Singleton<Data>.Instance.Skills;

    var disciplines = GetDisciplines();
    foreach (var discipline in disciplines)
    {
      var skills = skillData.GetSkills(discipline);
      skills = skills.FindAll(s => skillState.HasChanged(s.Id));

      var tabId = discipline.ToString().ToLower();
      m_TabPanel.SetLabelCount(tabId, skills.Count);
    }
  }
  void RefreshSkillInfo()
  {
    // With no skill the card is hidden, and SkillInfoPanel.Initialise(null) hides its own content.
    m_SelectedCard.SetActive(m_CurrentSkill != null);

    m_SkillInfo.Initialise(m_CurrentSkill);

    m_SelectedCard.Initialise(m_CurrentSkill);
  }

  // * IFighterEventListener * //

  public override void OnFighterTap(Interaction eventData)
  {
    m_Fighters.StopRotation();
  }
  public override void OnFighterDrag(Interaction eventData)
  {
    m_Fighters.SetVelocity(eventData.DeltaPos);
  }

  // * Combat * //

  void BuildFighters(Action callback)
  {
    // Runs SetAverageAvatar only after both fighters are dressed and the skeleton has spawned
    // (three increments).
    var task = new Task(3, delegate
    {
      m_Fighters.SetAverageAvatar();
      callback.AttemptInvoke();
    });

    // The opponent is dressed from the team's head coach and the player from the fighter's own
    // customisation; both are reset to standing.
    var player = new FighterProfile(GameState.Fighter.Team.CurrentTeam.HeadCoach);

    m_Fighters.Opponent.SetEquipment(player.Customisation, delegate
    {
      m_Fighters.Opponent.ResetFighter(CagePosition.Standing);
      task.Increment();
    });

    m_Fighters.Player.SetEquipment(GameState.Fighter.Customisation, delegate
    {
      m_Fighters.Player.ResetFighter(CagePosition.Standing);
      task.Increment();
    });

    m_Fighters.SpawnSkeleton(task.Increment);
  }

  void AttemptPerform(Skill skill, bool firstTime)
  {
    // Stops any running submission effect so the previous replay does not overlap the new one.
    PrefabSingleton<EffectManager>.Instance.StopSubmission();

    if (skill != null)
    {
      var isStanding = skill.Move.Position == CagePosition.Standing;
      // For an offence skill the player performs it. For a defence skill the opponent throws the
      // matching attack from the tables above. Any other category plays no move, but the camera
      // path still runs.
      if (skill.Move.Category == Category.Offence)
      {
        m_Fighters.PerformMove(true, skill, skill);
      }
      else if (skill.Move.Category == Category.Defence)
      {
        var d = isStanding ? StandingOffence : GroundOffence;
        // A FirstTarget other than Head, Torso or Leg makes the dictionary indexer throw
        // KeyNotFoundException.
        var id = d[skill.FirstTarget];
        var response = Singleton<Data>.Instance.Skills.GetSkill(id);

        m_Fighters.PerformMove(false, skill, response, true, 5, skill);
      }

      var anim = isStanding;
      if (SpecialStandingCams.Contains(skill.Id)) anim = true;

      // Camera value is 0 for standing moves or listed ids and 1 otherwise, passed as both
      // arguments of PlayPath.
      float deltaState = anim ? 0 : 1;
      MonoSingleton<CameraMan>.Instance.PlayPath("GroundMove", deltaState, deltaState, null);

      // Rotation is reset only on the first play, so the replays from Loop keep any angle the user
      // dragged to.
      if (firstTime)
      {
        m_Fighters.ResetRotatation();
      }
    }
  }

  // * FilterPanel * //

  void OnSkillSelected(SkillTile tile)
  {
    // Ending every coroutine here means only one Loop chain is ever running.
    StopAllCoroutines();
    PrefabSingleton<EffectManager>.Instance.StopSubmission();

    // Tapping the already selected tile deselects it: camera back to 0 and both fighters standing.
    if (m_CurrentSkill != null && m_CurrentSkill.Id == tile.Item.Id)
    {
      m_CurrentSkill = null;

      MonoSingleton<CameraMan>.Instance.PlayPath("GroundMove", 0, 0, null);
      m_Fighters.Player.ResetFighter(CagePosition.Standing);
      m_Fighters.Opponent.ResetFighter(CagePosition.Standing);
    }
    else
    {
      m_CurrentSkill = tile.Item;

      AttemptPerform(m_CurrentSkill, true);
      StartCoroutine(Loop());

      // Clears the skill's changed flag, which lowers the tab count refreshed just below.
      GameState.Fighter.Skills.RemoveChanged(m_CurrentSkill.Id);
    }

    m_SkillPanel.SetSelected(m_CurrentSkill);
    RefreshDisciplineCounts();
    RefreshSkillInfo();
  }
  /// <summary>
  /// Replays the current skill every four seconds: a selection at 0 s repeats at 4 s, 8 s and so
  /// on, each pass starting the next.
  /// </summary>
  IEnumerator Loop()
  {
    yield return new WaitForSeconds(4.0f);
    AttemptPerform(m_CurrentSkill, false);

    StartCoroutine(Loop());
  }

  void OnFilterSelected(GameData filter)
  {
    m_Category = filter.Id.ParseEnum<Category>(true);

    // Input is off until the skill panel finishes repopulating with the new category.
    MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

    RefreshSkillPanel(TransitionDirection.None, delegate
    {
      MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
    });
  }

  void OnTabSelected(TabTile tab)
  {
    // Reselecting the current tab does nothing. A new tab resets the category to None, lets the
    // old tiles exit, then repopulates forward with input off.
    if (m_TabPanel.SelectedId != tab.Id)
    {
      m_Category = Category.None;
      m_Discipline = tab.Id.ParseEnum<Discipline>(true);

      MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

      m_SkillPanel.Transition(TransitionType.Exit, TransitionDirection.Forward, delegate
      {
        RefreshSkillPanel(TransitionDirection.Forward, delegate
        {
          MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
      });

      m_TabPanel.SetSelected(tab.Id);
    }
  }

  // * Utilities * //

  static List<GameData> GetFilters(Discipline discipline)
  {
    // One filter per Category value, each labelled by localising the category against the
    // discipline's localised name.
    var categorys = Utilities.GetValues<Category>();
    return categorys.Extract(c => CategoryFilter(c, discipline));
  }
  static GameData CategoryFilter(Category category, Discipline discipline)
  {
    var skill = StringExtensions.ToLocalisedString<Category>(category, StringExtensions.ToLocalisedString(discipline));
    return new GameData(category.ToString().ToLower(), skill);
  }

  static List<Discipline> GetDisciplines()
  {
    return Singleton<Data>.Instance.Training.Disciplines.Extract(d => d.Type);
  }
  static List<GameData> GetTabs()
  {
    // Tabs come from the training disciplines, in the same order as GetDisciplines.
    return GetDisciplines().Extract(d => TabFactory.Discipline(d));
  }
}
