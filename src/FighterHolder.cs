/*
 * Groups the fighters found under one root by name. The constructor looks up one FighterController
 * per name, so a duplicate name makes Dictionary.Add throw. The indexer and GetAll activate the
 * root as a side effect, and an unknown name in the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterHolder
{
  private Dictionary<string, FighterController> m_Fighters;
  private List<FighterController> m_AllFighters;
  private Transform m_Root;

  public FighterHolder(Transform root, List<string> names)
  {
    m_Fighters = new Dictionary<string, FighterController>();
    m_AllFighters = new List<FighterController>();

    foreach (string name in names)
    {
      FighterController c = root.FindComponent<FighterController>(name);
      m_Fighters.Add(name, c);
      m_AllFighters.Add(c);
    }

    m_Root = root;
  }

  public FighterController this[string name]
  {
    get
    {
      ToggleActive(true);
      return m_Fighters[name];
    }
  }

  /// <summary>
  /// Reads and writes the root's rotation, turning all fighters under it together.
  /// </summary>
  public Quaternion Rotation
  {
    get { return m_Root.rotation; }
    set { m_Root.rotation = value; }
  }

  public void ToggleActive(bool state)
  {
    if (m_Root != null)
    {
      m_Root.SetActive(state);
    }
  }

  public List<FighterController> GetAll()
  {
    ToggleActive(true);
    return m_AllFighters.Clone();
  }
}
