/*
 * Groups a shop's sub-departments, forwards stock campaigns to each of them, and reports which
 * equipment layers its products occupy. GetUnusedLayers returns every EquipmentLayer value that
 * GetUsedLayers does not report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class Department : GameData, ICampaignable {
        [SerializeField] private List<SubDepartment> m_Children;
        [SerializeField] private ProductViewMode     m_ViewMode;
        [SerializeField] private bool                m_IsContentFiltered;
        [SerializeField] private bool                m_IsEquipment;
        [SerializeField] private bool                m_Available;

        public List<SubDepartment> Children {
            get { return m_Children.Clone(); }
        }

        public ProductViewMode ViewMode {
            get { return m_ViewMode; }
        }

        public bool IsContentFiltered {
            get { return m_IsContentFiltered; }
        }

        public bool IsEquipment {
            get { return m_IsEquipment; }
        }

        public bool IsAvailable {
            get { return m_Available; }
        }

        public void ApplyCampaign(StockCampaign discount) {
            m_Children.ForEach(s => s.ApplyCampaign(discount));
        }

        public List<SubDepartment> GetAvailableSubDepartments() {
            return m_Children.FindAll(s => s.IsAvailable);
        }

        public List<EquipmentLayer> GetUnusedLayers() {
            var used = GetUsedLayers();

            var values = Utilities.GetValues<EquipmentLayer>();
            // Removes each layer found in the used list from the full set of EquipmentLayer
            // values.
            values.RemoveAll(l => used.Contains(l));

            return values;
        }

        /// <summary>
        /// This assumes every product of every child is an EquipmentProduct. The as cast yields
        /// null for any other product, and reading Layer would then throw.
        /// </summary>
        public List<EquipmentLayer> GetUsedLayers() {
            var subDepartments = m_Children.Extract(s => s.GetProducts().Extract(p => (p as EquipmentProduct).Layer))
                                           .Flatten();

            // Flatten merges the per-child lists, and Distinct drops layers shared by several
            // products.
            return subDepartments.Distinct().ToList();
        }

        public SubDepartment GetFirstSubDepartment() {
            // Needs at least one child, because an empty list makes the indexer throw
            // ArgumentOutOfRangeException.
            return m_Children[0];
        }
    }
}
