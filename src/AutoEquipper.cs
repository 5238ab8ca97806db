/*
 * Holds an inspector-set auto-equip flag and list of item names, which Start reads when the
 * component begins.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoEquipper : MonoBehaviour
{
  [SerializeField]
  private bool m_AutoEquip;
  [SerializeField]
  private List<string> m_Items;

  void Start()
  {
    if (m_AutoEquip)
    {

    }
  }
}
