/*
 * Level gate for a product. It stays locked while the active fighter's level is below m_Level, and
 * always when there is no active fighter.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class ProductRequirement {
        [SerializeField] private int m_Level;

        public ProductRequirement() {
        }

        public int Level {
            get { return m_Level; }
        }

        public bool IsLocked() {
            return GameState.Fighter != null ? GameState.Fighter.State.Level < m_Level : true;
        }
    }
}
