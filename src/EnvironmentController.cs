/*
 * Base for scene environments. Awake caches the Model, Fighters and Minigames child roots, builds
 * the Paths and Ui component collections, keeps the object alive across scene loads and removes
 * any Lighting child. Subclasses override Initialise for their own loading, and the fighter and
 * pleb helpers all search under the Fighters root.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class EnvironmentController : MonoBehaviour
{
  public string Name { get; set; }
  public ComponentCollection<MonoBehaviour> Ui { get; private set; }
  public ComponentCollection<SplinePath> Paths { get; private set; }

  /// <summary>
  /// Frame count that subclasses wait after moving loaded scene content in.
  /// </summary>
  protected const int LoadFrames = 5;
  protected Transform m_FighterRoot;
  protected Transform m_ModelRoot;
  protected Transform m_Transform;
  protected Transform m_MinigamesRoot;
  private GameObject m_Go;

  protected virtual void Awake()
  {
    m_Go = this.gameObject;
    m_Transform = transform;
    m_ModelRoot = m_Transform.Find("Model");
    m_FighterRoot = m_Transform.Find("Fighters");
    m_MinigamesRoot = m_Transform.Find("Minigames");
    Paths = CreateCollection<SplinePath>("Paths");
    Ui = CreateCollection<MonoBehaviour>("Ui");
    // Keeps the environment when subclasses load other scenes, as GymController does to pull in
    // its gym model.
    GameObject.DontDestroyOnLoad(m_Go);

    Transform lights = m_Transform.FindChild("Lighting");
    if (lights != null)
    {
      Destroy(lights.gameObject);
    }
  }

  public virtual void Initialise(Action callback)
  {
    // The default runs the callback at once; overrides perform their own loading first.
    callback.AttemptInvoke();
  }

  public void Destroy()
  {
    GameObject.Destroy(m_Go);
  }

  public virtual void OnSwitchScreen() { }

  public CombatFighterManager GetCombatCharacters()
  {
    return GetCombatCharacters("Combat");
  }

  public CombatFighterManager GetCombatCharacters(string name)
  {
    if (m_FighterRoot == null)
    {
      // Looks the root up again if it is not yet cached.
      m_FighterRoot = m_Transform.Find("Fighters");
    }
    return m_FighterRoot.FindComponent<CombatFighterManager>(name);
  }

  public void TogglePleb(string root, bool state)
  {
    Transform pleb = m_FighterRoot.Find("Plebs");
    if (pleb != null)
    {
      Transform child = pleb.Find(root);
      if (child != null)
      {
        child.SetActive(state);
      }
    }
  }

  public void ToggleAllPlebs(bool state)
  {
    Transform pleb = m_FighterRoot.Find("Plebs");
    if (pleb != null)
    {
      for (int i = 0; i < pleb.childCount; i++)
      {
        pleb.GetChild(i).SetActive(state);
      }
    }
  }

  public FighterHolder FindFighters(string rootName, List<string> names)
  {
    var root = m_FighterRoot.Find(rootName);
    if (root != null)
    {
      return new FighterHolder(root, names);
    }
    return null;
  }

  public FighterController FindFighters(string rootName, string name)
  {
    var fighters = FindFighters(rootName, new List<string> { name });
    if (fighters != null)
    {
      // The holder's indexer also activates the root before returning the fighter.
      return fighters[name];
    }
    return null;
  }

  /// <summary>
  /// An empty name list gives a holder used only for its root's rotation and activation.
  /// </summary>
  public FighterHolder FindFighters(string rootName)
  {
    return FindFighters(rootName, new List<string>());
  }

  public Transform GetMinigameRoot()
  {
    Discipline discipline = Singleton<TrainingInfo>.Instance.Discipline.Type;
    MinigameType type = Singleton<TrainingInfo>.Instance.GetSessionAs<MinigameSession>().Type;
    // Child name is discipline and minigame type joined by a dash.
    return m_MinigamesRoot.Find(discipline + "-" + type);
  }

  private ComponentCollection<T> CreateCollection<T>(string name) where T : Component
  {
    return new ComponentCollection<T>(m_Transform.FindComponents<T>(name));
  }

  public static string GetSceneName(string controllerName)
  {
    // Replaces every "Controller" occurrence, so "GymController" becomes "GymEnvironment".
    return controllerName.Replace("Controller", "Environment");
  }
}
