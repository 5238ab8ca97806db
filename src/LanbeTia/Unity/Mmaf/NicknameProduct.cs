/*
 * A nickname product whose ownership is checked against and recorded in the current fighter's
 * nickname list.
 */
using System;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class NicknameProduct : BrowseableProduct {
    public const string Prefix = "nn";

    [SerializeField]
    private bool m_IsStarting;

    public NicknameProduct() { }

    public bool IsStarting { get { return m_IsStarting; } }

    /// <summary>
    /// An owned nickname is never locked, whatever the other checks say; otherwise a base lock or a
    /// zero price locks it.
    /// </summary>
    public override bool IsLocked() {
      if(IsOwned()) {
        return false;
      }
      if(base.IsLocked()) {
        return true;
      }
      if(m_Cost.Price == 0)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Without a loaded fighter nothing counts as owned.
    /// </summary>
    public override bool IsOwned() {
      if(GameState.Fighter != null) {
        return GameState.Fighter.Nickname.HasNickname(m_Id);
      } else {
        return false;
      }
    }

    public override void Purchase() {
      base.Purchase();
      m_Cost.Spend();
      GameState.Fighter.Nickname.OwnNickname(Id);
    }
  }
}
