/*
 * Base for purchasable items: holds a cost and an availability flag, buys by spending the cost by
 * default, and leaves ownership to subclasses.
 */
using LanbeTia.Unity.Json;


using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  public abstract class Product : GameData {

    [SerializeField]
    protected Cost m_Cost;

    [SerializeField]
    private bool m_Available;

    protected Product() { }

    public Cost Cost { get { return m_Cost; } }

    protected virtual bool Available {
      get {
        return m_Available;
      }
    }

    public virtual bool IsAvailable() {
      if(!m_Available) {
        return false;
      }
      return true;
    }

    public virtual bool IsLocked() {
      return false;
    }

    /// <summary>
    /// The default check only asks whether the cost can be afforded, not availability or lock
    /// state.
    /// </summary>
    public virtual bool CanPurchase() { return m_Cost.CanAfford(); }

    public virtual void Purchase() {
      m_Cost.Spend();
    }

    public abstract bool IsOwned();
  }
}
