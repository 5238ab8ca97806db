/*
 * Pairs a product with one chosen variation, also keeping the product cast as equipment or bundle
 * so layer, type and body part can be read directly. For a bundle, the equipment comes from a
 * random entry of the bundle's contents, so two variants of the same bundle may report different
 * layers and types.
 */
using System;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class EquippableVariant : IGameData {

    [NonSerialized]
    private EquippableVariation m_Variation;

    [NonSerialized]
    private EquippableProduct m_Product;

    [NonSerialized]
    private EquipmentProduct m_Equipment;

    [NonSerialized]
    private EquipmentBundle m_Bundle;

    public EquippableVariant(EquippableProduct product, EquippableVariation variation) {
      m_Equipment = product as EquipmentProduct;
      m_Bundle = product as EquipmentBundle;
      if(m_Bundle != null) {
        EquippableVariant bundleVariant = m_Bundle.Contents.GetRandom();
        m_Equipment = bundleVariant.Product as EquipmentProduct;
      }
      m_Variation = variation;
      m_Product = product;
    }

    public bool IsBundle { get { return m_Bundle != null; } }

    public string Id { get { return Variation.Id; } }

    public EquippableVariation Variation { get { return m_Variation; } }

    public EquippableProduct Product { get { return m_Product; } }

    public EquipmentProduct Equipment { get { return m_Equipment; } }

    public EquipmentBundle Bundle { get { return m_Bundle; } }

    public EquipmentLayer Layer { get { return m_Equipment.Layer; } }

    public EquipmentType Type { get { return m_Equipment.Type; } }

    public BodyPart Part { get { return Layer.GetBodyPart(); } }

    /// <summary>
    /// Spends the variation's cost and records its ownership, then, for bundles, also purchases the
    /// bundle itself.
    /// </summary>
    public void Purchase() {
      Variation.Purchase();
      if(m_Bundle != null) {
        m_Bundle.Purchase();
      }
    }
  }
}
