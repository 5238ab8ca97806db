/*
 * Shows or hides a minigame root while setting each listed object to the opposite state, and finds
 * components by name beneath that root.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameEnvironment : MonoBehaviour
{
  [SerializeField]
  private List<Transform> m_ObjectsToDisable;
  private Transform m_Transform;

  void Awake()
  {
    m_Transform = transform;
  }

  public void Toggle(bool state)
  {
    m_Transform.SetActive(state);
    m_ObjectsToDisable.ForEach(obj => obj.SetActive(!state));
  }

  public T Find<T>(string name) where T : Component
  {
    return m_Transform.FindComponent<T>(name);
  }
}
