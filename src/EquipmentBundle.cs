/*
 * Groups several variation ids into one product. After load, LinkContents resolves them into
 * variants that each link back to this bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EquipmentBundle : BrowseableProduct
{
    [SerializeField]
    List<string> m_Contents;

    public EquipmentBundle()
    {

    }
    public List<BrowseableVariant> Contents { get; private set; }

    public override void Purchase()
    {
        base.Purchase();
        for (int i = 0; i < m_Contents.Count; i++)
            GameState.Fighter.Inventory.OwnEquipment(m_Contents[i]);
    }

    /// <summary>
    /// Entries come in products-list order, not m_Contents order. An id held by two products is
    /// added twice, and any count mismatch with m_Contents is logged as an error.
    /// </summary>
    public void LinkContents(List<BrowseableProduct> products)
    {
        Contents = new List<BrowseableVariant>();
        foreach (var brp in products)
            foreach (var id in m_Contents)
                if (brp.ContainsVariation(id))
                    Contents.Add(brp.GetVariant(id));

        Contents.ForEach(v => v.Variation.LinkBundle(this));
        if(m_Contents.Count != Contents.Count)
            Debug.LogError("Missing some content items on equipment bundle " + m_Id);
    }
}
