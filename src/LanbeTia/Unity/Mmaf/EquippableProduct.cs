/*
 * Models a shop product sold in several variations, answering availability, ownership and
 * affordability by querying those variations and the current fighter. OnEnable must run before id
 * lookups because it builds the dictionary they read. Campaign changes pass down to every
 * variation, and most selection goes through TryGetDefault.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public abstract class EquippableProduct : BrowseableProduct {
    public const string Prefix = "eq";

    [SerializeField]
    private List<EquippableVariation> m_Variations;

    [SerializeField]
    private List<string> m_BodyTypes;

    private Dictionary<string, EquippableVariation> m_VariationDictionary;

    protected EquippableProduct() { }

    public List<EquippableVariation> Variations { get { return m_Variations.Clone(); } }

    public void OnEnable() {
      m_VariationDictionary = m_Variations.ConvertToDict();
    }

    public override void ApplyCampaign(StockCampaign campaign) {
      base.ApplyCampaign(campaign);
      m_Variations.ForEach(v => campaign.Apply(v));
    }

    public override void ClearCampaigns() {
      base.ClearCampaigns();
      m_Variations.ForEach(v => v.ClearCampaigns());
    }

    /// <summary>
    /// Checks run in order: base availability, at least one available variation, then body type. An
    /// empty variation list makes TrueForAll true, so such a product is unavailable; with no
    /// fighter loaded the body-type check is skipped.
    /// </summary>
    public override bool IsAvailable() {
      if(!base.IsAvailable()) {
        return false;
      }
      if(m_Variations.TrueForAll(v => !v.IsAvailable)) {
        return false;
      }
      FighterProfile fighter = GameState.Fighter;
      if(fighter != null) {
        string bodyType = fighter.Customisation.Body.Id;
        if(!m_BodyTypes.Contains(bodyType)) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Affordability is judged only on the one variation TryGetDefault picks from the full list.
    /// </summary>
    public override bool CanPurchase() {
      return TryGetDefault(m_Variations).CanAfford();
    }

    public override void Purchase() { }

    public override bool IsOwned() {
      return GetVariation(true) != null;
    }

    public bool ContainsVariation(string id) {
      return GetVariation(id) != null;
    }

    /// <summary>
    /// Every item left after FindAll with owned false is already unowned, so the RemoveAll drops
    /// exactly the unavailable ones; owned lists keep unavailable entries.
    /// </summary>
    public virtual List<EquippableVariation> GetVariations(bool owned) {
      List<EquippableVariation> variations = m_Variations.FindAll(v => v.IsOwned() == owned);
      if(owned == false) {
        variations.RemoveAll(v => v.IsAvailable == false && v.IsOwned() == false);
      }
      return variations;
    }

    public virtual EquippableVariation GetVariation(bool owned) {
      return TryGetDefault(GetVariations(owned));
    }

    public EquippableVariation GetVariation(string id) {
      return m_VariationDictionary.ContainsKey(id) ? m_VariationDictionary[id] : null;
    }

    public EquippableVariant GetVariant(bool owned) {
      return new EquippableVariant(this, GetVariation(owned));
    }

    public EquippableVariant GetVariant() {
      return new EquippableVariant(this, m_Variations.Find(v => v.IsDefault));
    }

    public EquippableVariant GetVariant(string id) {
      return new EquippableVariant(this, GetVariation(id));
    }

    /// <summary>
    /// Example: A is unavailable but owned, and B is available and default; allowOwned true gives
    /// [A, B] and picks B, while with no default flag A would win as the first entry.
    /// </summary>
    public EquippableVariant GetFirstAvailableVariant(bool allowOwned) {
      //First find the ones that are available
      List<EquippableVariation> variations = m_Variations.FindAll(v => v.IsAvailable || (allowOwned && v.IsOwned()));
      return new EquippableVariant(this, TryGetDefault(variations));
    }

    /// <summary>
    /// Prefers the variation flagged default, then list order, then null when the list is empty.
    /// </summary>
    private static EquippableVariation TryGetDefault(List<EquippableVariation> variations) {
      if(variations.Count > 0) {
        EquippableVariation defaultVariation = variations.Find(v => v.IsDefault);
        if(defaultVariation != null) {
          return defaultVariation;
        }
        return variations[0];
      }
      return null;
    }

    /// <summary>
    /// The new SkinColour takes the base product's id but the given variations, and OnEnable is
    /// rerun so id lookups use those variations.
    /// </summary>
    public static EquippableProduct CreateSkin(EquippableProduct baseProduct, List<EquippableVariation> variations) {
      SkinColour result = SkinColour.CreateNew();
      result.m_Variations = variations.Clone();
      result.m_Id = baseProduct.m_Id;
      result.OnEnable();
      return result;
    }
  }
}
