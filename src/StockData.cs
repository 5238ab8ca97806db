/*
 * Asset holding the whole shop catalogue: departments, equipment, bundles, currency packs, skins,
 * bodies and visibility combos. OnEnable wires it together after load by handing every browseable
 * product to each sub-department and bundle and by picking starting equipment by id. Department
 * links, bundle contents and StartingEquipment therefore depend on it having run. The remaining
 * methods query the lists for splash adverts, variants by id and equipment by layer, and they
 * validate saved equipment ids, remapping unknown ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StockData : ScriptableObject
{
    //Private
    [SerializeField]
    List<Department> m_Departments;
    [SerializeField]
    List<EquipmentBundle> m_EquipmentBundles;    
    [SerializeField]
    List<EquipmentProduct> m_Equipment;
    [SerializeField]
    List<CurrencyProduct> m_Currency;
    [SerializeField]
    List<EquipmentCombo> m_Combos;
    [SerializeField]
    List<string> m_StartingIds;
    [SerializeField]
    List<SkinColour> m_Skins;
    [SerializeField]
    List<BodyType> m_Bodies;
    [SerializeField]
    StringStringMap m_RemappedIds;
    /// <summary>
    /// Not serialized; OnEnable fills it from m_StartingIds.
    /// </summary>
    List<EquipmentProduct> m_StartingEquipment;

    //Properties
    public List<EquipmentProduct> StartingEquipment { get { return m_StartingEquipment.Clone(); } }
    public List<EquipmentProduct> AllEquipment { get { return m_Equipment.Clone(); } }
    public List<CurrencyProduct> Currency { get { return m_Currency.Clone(); } }
    public List<SkinColour> Skins { get { return m_Skins; } }
    public List<BodyType> Bodies { get { return m_Bodies; } }

    //Public
    public void OnEnable()
    {
        // Bundles, equipment and skins share one pool, so sub-departments and bundles can match
        // ids across all three kinds.
        var browseables = new List<BrowseableProduct>();
        m_EquipmentBundles.ForEach(brb => browseables.Add(brb));
        m_Equipment.ForEach(brp => browseables.Add(brp));
        m_Skins.ForEach(brs => browseables.Add(brs));

        m_Departments.ForEach(d => { d.Children.ForEach(s => s.LinkProducts(browseables)); });
        // Bundles link only after the pool is complete, so a bundle can hold items from any of the
        // three lists, including other bundles.
        m_EquipmentBundles.ForEach(eqb => eqb.LinkContents(browseables));

        m_StartingEquipment = m_Equipment.FindAll(eq => m_StartingIds.Contains(eq.Id));
    }

    /// <summary>
    /// Returns two randomly chosen hot sub-departments followed by one random hot currency pack.
    /// GetRange needs at least two hot sub-departments.
    /// </summary>
    public List<GameData> GetSplashAdverts()
    {
        var adverts = new List<GameData>();

        var hotDeps = m_Departments.Extract(d => d.Children.FindAll(s => s.HasLabel(ProductLabel.Hot)));
        var hotSubs = hotDeps.Flatten().Shuffle().GetRange(0, 2);
        var hotCurrency = m_Currency.FindAll(c => c.HasLabel(ProductLabel.Hot));
       
        hotSubs.ForEach(s => adverts.Add(s));
        adverts.Add(hotCurrency.GetRandom());
        
        return adverts;
    }



    /// <summary>
    /// Edits eqpIds in place and returns the ids it dropped. An id is kept if it is a bundle id or
    /// a variation of any bundle or equipment; otherwise a remap replaces it without rechecking, or
    /// it is removed. For example, ["a","b"], where "a" maps to "c" and "b" is unknown, becomes
    /// ["c"] and returns ["b"].
    /// </summary>
    public List<string> ValidateAndRemapEquipment(List<string> eqpIds)
    {
        var missingIds = new List<string>();
        for (int i = 0; i < eqpIds.Count; i++)
        {
            if (m_EquipmentBundles.Exists(e => e.Id == eqpIds[i]))
                continue;
            if (m_EquipmentBundles.Exists(e => e.ContainsVariation(eqpIds[i])))
                continue;
            if (m_Equipment.Exists(e => e.ContainsVariation(eqpIds[i])))
                continue;

            if (m_RemappedIds.ContainsKey(eqpIds[i]))
            {
                Singleton<MMAFAnalytics>.Instance.OnEquipmentRemapped(eqpIds[i], m_RemappedIds[eqpIds[i]]);
                eqpIds[i] = m_RemappedIds[eqpIds[i]];
                continue;
            }
            Singleton<MMAFAnalytics>.Instance.OnEquipmentRemapFailed(eqpIds[i]);
            
            missingIds.Add(eqpIds[i]);            
            // Stepping i back after RemoveAt stops the next id, which shifts into this slot, from
            // being skipped.
            eqpIds.RemoveAt(i);
            i--;
        }
        return missingIds;
    }

    //Returns
    public List<CurrencyProduct> GetRealProducts() { return m_Currency.FindAll(c => c.Cost.Type == CurrencyType.Real); }

    public List<Department> GetDepartments(ProductViewMode viewMode) { return m_Departments.FindAll(d => d.IsAvailable(viewMode)); }
    public Department GetDepartment(string id) { return m_Departments.FindById(id); }
    public Department FindDepartment(SubDepartment sub) { return m_Departments.Find(d => d.Children.Contains(sub)); }
    public EquipmentProduct GetEquipment(string brpId) { return m_Equipment.FindById(brpId); }
    public List<EquipmentProduct> GetAvailableEquipment() { return m_Equipment.FindAll(e => e.IsAvailable() == true); }
    /// <summary>
    /// This and the next lookup assume some product holds the id; otherwise Find returns null and
    /// GetVariant is called on it.
    /// </summary>
    public BrowseableVariant GetEquipmentVariant(string eqpId) { return m_Equipment.Find(e => e.ContainsVariation(eqpId)).GetVariant(eqpId); }
    public BrowseableVariant GetSkinVariant(string skpId) { return m_Skins.Find(s => s.ContainsVariation(skpId)).GetVariant(skpId); }

    public List<BrowseableVariant> GetEquipmentOnLayer(EquipmentLayer layer)
    {
        var equipment = m_Equipment.FindAll(p => p.Layer == layer);
        // Builds one variant per variation of each matching product, then flattens them into one
        // list.
        var productVars = equipment.Extract(p => p.Variations.Extract(v => p.GetVariant(v.Id)));
        return productVars.Flatten();
    }
    /// <summary>
    /// Takes the second variation of every skin, so each skin needs at least two. It wraps them in
    /// one product carrying the first skin's id.
    /// </summary>
    public BrowseableProduct GetAllSkins()
    {
        var skinVariations = new List<BrowseableVariation>();

        foreach (var skin in m_Skins)
            skinVariations.Add(skin.Variations[1]);

        return BrowseableProduct.CreateNew(m_Skins[0], skinVariations);
    }

    /// <summary>
    /// Collects the union of the types every combo reports for these products and body, without
    /// duplicates, in order of first appearance.
    /// </summary>
    public List<EquipmentType> GetVisible(List<BrowseableVariant> products, string body)
    {
        var visible = new List<EquipmentType>();
        for (int i = 0; i < m_Combos.Count; i++)
        {
            var combo = m_Combos[i].Check(products, body);
            for (int j = 0; j < combo.Count; j++)
            {
                if (!visible.Contains(combo[j]))
                    visible.Add(combo[j]);
            }
        }
        return visible;
    }
}


[Serializable]
public class StringStringMap : Map<string, string> { }
