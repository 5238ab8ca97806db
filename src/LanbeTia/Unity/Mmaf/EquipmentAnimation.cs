/*
 * Serialisable pose data (animation name, rotation and position). It includes a test that decides
 * whether the pose applies to a given equipment product or to no equipment at all.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class EquipmentAnimation {
        [SerializeField] private EquipmentLayer m_Layer;
        [SerializeField] private EquipmentType  m_Type;
        [SerializeField] private Quaternion     m_Rotation;
        [SerializeField] private Vector3        m_Position;
        [SerializeField] private string         m_Animation;

        public string AnimationName {
            get { return m_Animation; }
        }

        public Quaternion Rotation {
            get { return m_Rotation; }
        }

        public Vector3 Position {
            get { return m_Position; }
        }

        public bool Matches(EquipmentProduct product) {
            if (product != null) {
                // A set type takes priority, and the layer is compared only when the type is None.
                // With no product, only an entry whose type and layer are both None matches.
                return m_Type == EquipmentType.None
                           ? m_Layer == product.Layer
                           : m_Type == product.Type;
            }

            return m_Type == EquipmentType.None && m_Layer == EquipmentLayer.None;
        }
    }
}
