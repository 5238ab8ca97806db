/*
 * Describes a set of equipment types that, when all are worn on one of the listed body types,
 * hides further types. OnEnable must run first to build the body-type set that GetHiddenTypes
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class EquipmentCombo {
        [SerializeField] private List<EquipmentType> m_Set;
        [SerializeField] private List<EquipmentType> m_LayersToHide;
        [SerializeField] private List<string>        m_BodyTypes;

        private HashSet<EquipmentType> m_SetHash;
        private HashSet<string>        m_BodyTypeHash;

        public void OnEnable() {
            m_BodyTypeHash = new HashSet<string>();

            m_BodyTypes.ForEach(b => m_BodyTypeHash.Add(b));
        }

        public List<EquipmentType> GetHiddenTypes(HashSet<EquipmentType> types, string body) {
            if (m_BodyTypeHash.Contains(body)) {
                for (int i = 0; i < m_Set.Count; i++) {
                    // Any missing set member means nothing is hidden. An empty set matches every
                    // type collection for a listed body.
                    if (!types.Contains(m_Set[i])) {
                        return new List<EquipmentType>();
                    }
                }

                return m_LayersToHide.Clone();
            }

            return new List<EquipmentType>();
        }
    }
}
