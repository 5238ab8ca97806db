/*
 * Quest requirement on what the fighter is currently wearing, set either by a brand with a minimum
 * count or by a single equipment ID. TestMessage builds a short description, and Update checks the
 * tracker's current items.
 */
using UnityEngine;
using System;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class QuestProductRequirement : Requirement
    {
        [SerializeField]
        private string m_EquipmentId;

        [SerializeField]
        private Brand m_Brand;

        public QuestProductRequirement() : base() { }

        public string TestMessage()
        {
            // Example: a brand set with Max 2 gives " wearing <brand> x2"; an equipment ID is
            // appended after any brand text.
            if (m_EquipmentId != string.Empty || m_Brand != Brand.None)
            {
                var message = " wearing ";
                if (m_Brand != Brand.None)
                {
                    message += "" + m_Brand + " x" + Max;
                }
                if (m_EquipmentId != string.Empty)
                {
                    message += m_EquipmentId;
                }
                return message;
            }
            return string.Empty;
        }

        #region Requirement implementation
        public override RequirementStatus Update(object tracker)
        {
            var questTracker = tracker as QuestTracker;
            if (questTracker != null)
            {
                // The brand check takes precedence when both are set, and a brand with Max 0 falls
                // through to the equipment check. With Max 2 and three items of that brand, the
                // status is true.
                if (m_Brand != Brand.None && Max > 0)
                {
                    var items = questTracker.Customise.GetCurrentItems();
                    var brandItems = items.FindAll(v => v.Product.Brand == m_Brand);

                    return new RequirementStatus(brandItems.Count >= Max);
                }
                else if (!string.IsNullOrEmpty(m_EquipmentId))
                {
                    var items = questTracker.Customise.GetCurrentItems();
                    var itemFound = items.Exists(v => v.Id == m_EquipmentId);

                    return new RequirementStatus(itemFound);
                }
                // The requirement is met when neither condition is set.
                return new RequirementStatus(true);
            }
            // Any tracker that is not a QuestTracker fails.
            return new RequirementStatus(false);
        }
        #endregion
    }
}
