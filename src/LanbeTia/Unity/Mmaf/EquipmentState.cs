/*
 * Tracks which equipment ids a user owns, plus ids that failed validation, and saves the owned
 * list with an MD5 check value. In memory the ids carry an eq prefix, which is removed when
 * written and added back when read. On load the owned and missing lists are merged and validated
 * again by stock.
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class EquipmentState : FighterSaveState
    {
        /// <summary>
        /// Wraps the owned ids at both ends of the hash input.
        /// </summary>
        private const string InvVal = "collection";

        private List<string> m_Equipment;

        private List<string> m_Missing;

        public EquipmentState()
        {
            m_Equipment = new List<string>();
            m_Missing = new List<string>();
        }

        protected override bool UpdateStepOnSave { get { return true; } }

        public int Count { get { return m_Equipment.Count; } }

        public void Own(string id)
        {
            // An id already owned is ignored and does not trigger Save.
            if (m_Equipment.Contains(id) == false)
            {
                m_Equipment.Add(id);
                Save();
            }
        }

        public bool Has(string id)
        {
            return m_Equipment.Contains(id);
        }

        public override void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            // Missing ids get another chance on each load. They are merged back in, the merged
            // list as left by ValidateAndRemapEquipment becomes the owned list, and its return
            // value becomes the new missing list.
            var equipment = m_Equipment.Clone();
            equipment.AddRange(m_Missing);

            m_Missing = Data.Instance.Stock.ValidateAndRemapEquipment(equipment, user);
            m_Equipment = equipment;
        }

        public override JsonObject SerialiseState()
        {
            var dict = new Dictionary<string, JsonObject>()
            {
                {"e", m_Equipment.RemovePrefix("eq").ToJson()},
                {"#", GetHash().ToJson()},
            };
            if (m_Missing.Count > 0)
            {
                dict.Add("m", m_Missing.RemovePrefix("eq").ToJson());
            }
            return dict.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            json.Try("e", obj => m_Equipment = obj.ToListString().AddPrefix("eq"), "equipment");
            json.Try("m", obj => m_Missing = obj.ToListString().AddPrefix("eq"), "missing");
            json.Try("#", obj =>
            {
                // Only m_Equipment, loaded above, is covered, so editing the owned list outside an
                // attempted load is flagged, while the missing list isn't checked.
                if (GameState.AttemptedLoad == false && GetHash() != obj.String)
                {
                    Debug.LogError("Inventory has been tampered with!\n" + json);
                    GameState.Cheated = true;
                }
            }, "hash");
        }

        private string GetHash()
        {
            // Ids are joined in list order, so the same ids in another order give another hash.
            var str = InvVal;
            m_Equipment.ForEach(e => str += e);
            str += InvVal;
            return str.HashToMD5();
        }
    }
}
