/*
 * Equipment sold as one product that grants several pieces. The content ids are serialized.
 * LinkContents resolves them into variants through StockData's equipment table, and this must
 * happen before Contents is read. Purchase grants ownership of each listed id.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class EquipmentBundle : EquippableProduct
    {
        [NonSerialized]
        private List<EquippableVariant> m_Contents;

        [UnityEngine.SerializeField]
        private List<string> m_ContentIds;

        public List<EquippableVariant> Contents
        {
            get
            {
                return m_Contents.Clone();
            }
        }
        
        public override void Purchase()
        {
            for (int i = 0; i < m_ContentIds.Count; i++)
            {
                // Owns each raw content id, whether or not LinkContents resolved it.
                GameState.Fighter.Equipment.Own(m_ContentIds[i]);
            }
        }

        public void LinkContents(Dictionary<string, EquipmentProduct> equipment)
        {
            var missing = m_ContentIds.FindAll(id => !equipment.ContainsKey(id));
            if (missing.Count > 0)
            {
                UnityEngine.Debug.LogErrorFormat("Missing content ids on: {0}.\n{1}", m_Id, missing.Stringify(s => s, ", "));
            }
            // A missing id is logged above and skipped here, so the remaining contents still link.
            m_Contents = m_ContentIds.FindAll(id => equipment.ContainsKey(id)).Extract(id => equipment[id].GetVariant(id));
            // Each linked variation is told that it belongs to this bundle.
            m_Contents.ForEach(v => v.Variation.LinkBundle(this));

            if (m_Contents.Count != m_ContentIds.Count)
            {
                UnityEngine.Debug.LogError("Missing some content items on equipment bundle " + m_Id);
            }
        }
    }
}
