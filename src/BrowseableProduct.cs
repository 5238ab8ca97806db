/*
 * Models shop items sold in several variations, each with its own id, cost, availability flag and
 * colours. A product is available only when its store flag, its unlock requirement and at least
 * one variation allow it, and it counts as owned once the current fighter's inventory holds any of
 * its variation ids. BrowseableVariant pairs a product with one chosen variation. For a bundle, it
 * takes its equipment from a random bundled item, so the bundle's contents must be linked before
 * such a variant is built.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public abstract class BrowseableProduct : Product
{
    [SerializeField]
    List<string> m_SubDepartments;
    [SerializeField]
    List<BrowseableVariation> m_Variations;
    [SerializeField]
    ProductRequirement m_Unlock;
    [SerializeField]
    ProductLabel m_Label;
    [SerializeField]
    Brand m_Brand;

    public const string ShopLinkId = "shop";

    protected BrowseableProduct()
    {

    }

    public string BrandId { get { return m_Brand.ToString().ToLower(); } }

    public List<BrowseableVariation> Variations { get { return m_Variations.Clone(); } }
    public ProductLabel Label { get { return m_Label; } }
    public Brand Brand { get { return m_Brand; } }

    /// <summary>
    /// All three gates must pass. An empty variation list makes the product unavailable.
    /// </summary>
    public override bool IsAvailable()
    {
        if (!base.IsAvailable())
            return false;

        if (!m_Unlock.IsUnlocked())
            return false;

        if (!m_Variations.Exists(v => v.IsAvailable))
            return false;

        return true;
    }

    public bool ContainsVariation(string id) { return GetVariation(id) != null; }

    public virtual bool ContainsVariation(bool owned) { return m_Variations.Exists(v => v.IsOwned() == owned); }
    /// <summary>
    /// Filters by ownership in list order. For the unowned set it also drops variations marked
    /// unavailable, so unowned results are only those still on sale.
    /// </summary>
    public virtual List<BrowseableVariation> GetVariations(bool owned)
    {
        var variations = m_Variations.FindAll(v => v.IsOwned() == owned);
        if (!owned)
            variations.RemoveAll(v => !v.IsAvailable && !v.IsOwned());
        return variations;
    }
    /// <summary>
    /// Returns the first match from GetVariations, or null when there is none. IsOwned relies on
    /// that null.
    /// </summary>
    public virtual BrowseableVariation GetVariation(bool owned)
    {
        var items = GetVariations(owned);
        if (items.Count > 0)
            return items[0];
        return null;
    }
    public BrowseableVariation GetVariation(string id) { return m_Variations.FindById(id); }
    /// <summary>
    /// GetVariation can return null here, leaving the variant without a variation, so its Id cannot
    /// be read.
    /// </summary>
    public BrowseableVariant GetVariant(bool owned) { return new BrowseableVariant(this, GetVariation(owned)); }
    public BrowseableVariant GetVariant(int index) { return new BrowseableVariant(this, m_Variations[0]); }
    public BrowseableVariant GetVariant(string id) { return new BrowseableVariant(this, GetVariation(id)); }

    public bool IsInSubDepartment(string subDepartmentId) { return m_SubDepartments.Contains(subDepartmentId); }


    /// <summary>
    /// Affordability is judged by the first variation's cost alone.
    /// </summary>
    public override bool CanPurchase()
    {
        return m_Variations[0].CanAfford();
    }
    public override void Purchase()
    {
        throw new NotImplementedException("Unable to purchase Browseable Products");
    }

    public override bool IsOwned()
    {
        return GetVariation(true) != null;
    }



    /// <summary>
    /// The folder key is "brandShop", the type name lower-cased plus "Shop", and the lower-cased
    /// brand name is passed for both remaining keys.
    /// </summary>
    public void LoadBrandLogo(MonoBehaviour host, Action<Sprite> callback, string suffix)
    {
        LoadImage(host, typeof(Brand).Name.ToLower()+"Shop", BrandId, BrandId, callback);
    }

    /// <summary>
    /// Always builds a SkinColour, whatever the type of baseProduct. It gives the new product the
    /// supplied variations through Clone and copies only the base product's id.
    /// </summary>
    public static BrowseableProduct CreateNew(BrowseableProduct baseProduct, List<BrowseableVariation> variations)
    {
        var product = SkinColour.CreateNew();
        product.m_Variations = variations.Clone();
        product.m_Id = baseProduct.m_Id;
        return product;
    }
}


/// <summary>
/// The constructor resolves the equipment: a plain EquipmentProduct is used directly, a bundle
/// supplies a random entry from Contents, and any other product leaves Equipment null.
/// </summary>
[Serializable]
public class BrowseableVariant : IGameData
{
    [NonSerialized]
    BrowseableVariation m_Variation;
    [NonSerialized]
    BrowseableProduct m_Product;
    [NonSerialized]
    EquipmentProduct m_Equipment;
    [NonSerialized]
    EquipmentBundle m_Bundle;

    public bool IsBundle { get { return m_Bundle != null; } }

    public BrowseableVariant(BrowseableProduct product, BrowseableVariation variation)
    {
        m_Equipment = product as EquipmentProduct;
        m_Bundle = product as EquipmentBundle;
        if (m_Bundle != null)
        {
            var randomVariant = m_Bundle.Contents.GetRandom();
            m_Equipment = randomVariant.Product as EquipmentProduct;
        }
        m_Variation = variation;
        m_Product = product;   
    }

    public string Id { get { return Variation.Id; } }
    public BrowseableVariation Variation { get { return m_Variation; } }
    public BrowseableProduct Product { get { return m_Product; } }
    public EquipmentProduct Equipment { get { return m_Equipment; } }
    public EquipmentBundle Bundle { get { return m_Bundle; } }
}

/// <summary>
/// One purchasable option of a product; its id is also the inventory key that records ownership.
/// </summary>
[Serializable]
public class BrowseableVariation : IGameData
{
    //Private
    [SerializeField]
    string m_Id;
    [SerializeField]
    Cost m_Cost;
    [SerializeField]
    bool m_Available;
    [SerializeField]
    EquipmentColour m_SecondaryColour;
    [SerializeField]
    EquipmentColour m_PrimaryColour;

    /// <summary>
    /// Not serialized and set only by LinkBundle, so it stays null until bundles are linked.
    /// </summary>
    [NonSerialized]
    EquipmentBundle m_Bundle;

    public BrowseableVariation()
    {
        
    }

    public EquipmentColour SecondaryColour { get { return m_SecondaryColour; } }
    public EquipmentColour PrimaryColour { get { return m_PrimaryColour; } }

    public bool IsAvailable { get { return m_Available; } }
    public bool IsInBundle { get { return m_Bundle != null; } }
    public EquipmentBundle Bundle { get { return m_Bundle; } }
    public string Id { get { return m_Id; } }
    public Cost Cost { get { return m_Cost; } }

    public bool CanAfford() { return m_Cost.CanAfford(); }
    /// <summary>
    /// Spends the cost before recording ownership, and needs a current fighter, whereas IsOwned
    /// tolerates none.
    /// </summary>
    public void Purchase()
    {
        m_Cost.Spend();
        GameState.Fighter.Inventory.OwnEquipment(m_Id);
    }
    public bool IsOwned()
    {
        if (GameState.Fighter == null)
            return false;

        return GameState.Fighter.Inventory.HasEquipment(m_Id);
    }

    /// <summary>
    /// The first bundle to link wins; a later link keeps it and only logs.
    /// </summary>
    public void LinkBundle(EquipmentBundle bundle)
    {
        if (m_Bundle == null)
            m_Bundle = bundle;
        else
            Debug.Log("Trying to assign " + m_Id + " to " + bundle.Id + " when it is already in " + m_Bundle.Id + "\n");
    }
}
