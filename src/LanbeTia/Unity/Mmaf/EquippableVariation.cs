/*
 * Holds one purchasable variation of an equippable product: its cost, default flag, colours and
 * optional bundle link. A campaign can override availability until ClearCampaigns resets it, and
 * ownership is read from and written to the current fighter's equipment by id.
 */
using System;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class EquippableVariation : GameData {
    [SerializeField]
    private Cost m_Cost;

    [SerializeField]
    private bool m_Available;
    [SerializeField]
    private bool m_IsDefault;

    [SerializeField]
    private EquipmentColour m_SecondaryColour;
    [SerializeField]
    private EquipmentColour m_PrimaryColour;

    [NonSerialized]
    private EquipmentBundle m_Bundle;

    /// <summary>
    /// Null means no campaign override, and IsAvailable then falls back to the serialized flag; a
    /// set value switches the variation on or off.
    /// </summary>
    private bool? m_CampaignState = null;

    public EquippableVariation() { }

    public EquipmentColour SecondaryColour { get { return m_SecondaryColour; } }

    public EquipmentColour PrimaryColour { get { return m_PrimaryColour; } }

    public bool IsAvailable { get { return m_CampaignState ?? m_Available; } }
    public bool IsDefault { get { return m_IsDefault; } }
    public bool IsInBundle { get { return m_Bundle != null; } }

    public EquipmentBundle Bundle { get { return m_Bundle; } }

    public Cost Cost { get { return GetCost(); } }

    public void ClearCampaigns() {
      m_CampaignState = null;
      m_Cost.ClearDiscounts();
    }

    public void ToggleCampaignState(bool state) {
      m_CampaignState = state;
    }

    public bool CanAfford() {
      return m_Cost.CanAfford();
    }

    public void Purchase() {
      m_Cost.Spend();
      GameState.Fighter.Equipment.Own(m_Id);
    }

    public bool IsOwned() {
      if(GameState.Fighter == null) {
        return false;
      }
      return GameState.Fighter.Equipment.Has(m_Id);
    }

    /// <summary>
    /// The first bundle linked stays; any later bundle is only logged and ignored.
    /// </summary>
    public void LinkBundle(EquipmentBundle bundle) {
      if(m_Bundle == null) {
        m_Bundle = bundle;
      } else {
        Debug.Log("Trying to assign " + m_Id + " to " + bundle.Id + " when it is already in " + m_Bundle.Id + "\n");
      }
    }

    /// <summary>
    /// A bundled variation reports the cost of the bundle's first variation instead of its own.
    /// </summary>
    private Cost GetCost() {
      if(IsInBundle) {
        return m_Bundle.Variations[0].Cost;
      } else {
        return m_Cost;
      }
    }
  }
}
