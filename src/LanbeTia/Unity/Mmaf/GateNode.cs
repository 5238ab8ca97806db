/*
 * A map node whose only extra data is a serialized GateNodeRequirement, exposed read-only to
 * callers.
 */
using System;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class GateNode : MapNode {

    [SerializeField]
    private GateNodeRequirement m_Requirement;

    public GateNode() { }

    public GateNodeRequirement Requirement { get { return m_Requirement; } }
  }
}
