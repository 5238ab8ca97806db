/*
 * Names one fighter by id and resolves it into Opponent when LinkFighter is given the fighter
 * table; an id absent from the table throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class Narrative : GameData {
    public const string Prefix = "nar";

    [SerializeField]
    private string m_FighterId;

    public Narrative() { }

    public FighterInfo Opponent { get; private set; }

    public void LinkFighter(Dictionary<string, FighterInfo> fighters) {
        Opponent = fighters[m_FighterId];
    }
  }
}
