/*
 * Serialisable body data that holds a list of head types and looks one up by id through FindById.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class BodyType : GameData {
        [SerializeField] private List<HeadType> m_Heads;

        public List<HeadType> Heads {
            get { return m_Heads; }
        }

        public HeadType GetHead(string id) {
            return m_Heads.FindById(id);
        }
    }
}
