/*
 * Prices an item in one currency and applies the smallest queued discount. It checks or deducts
 * the player's balance for that currency through GameState. Campaigns queue discounts with
 * ApplyDiscount, Price reads them only when it is computed, and ClearDiscounts resets them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class Cost {
        [SerializeField] private CurrencyType m_Type;
        [SerializeField] private int          m_Value;
        /// <summary>
        /// OnSale reads this serialized field, not the runtime discount list, so queued campaign
        /// discounts do not make OnSale true.
        /// </summary>
        [SerializeField] private float        m_Discount;

        private List<float> m_Discounts;

        public Cost() {
            m_Type      = CurrencyType.Real;
            m_Value     = 0;
            m_Discount  = 0f;
            m_Discounts = new List<float>();
        }

        public Cost(CurrencyType type, int price): this() {
            m_Type  = type;
            m_Value = price;
        }

        public bool OnSale {
            get { return m_Discount > 0f; }
        }

        public int Price {
            get { return GetPrice(); }
        }

        public CurrencyType Type {
            get { return m_Type; }
        }

        public void ApplyDiscount(float percent) {
            m_Discounts.Add(percent);
        }

        public void ClearDiscounts() {
            m_Discounts.Clear();
        }

        public bool CanAfford() {
            return Price <= GetState(m_Type).Current;
        }

        public void Spend() {
            GetState(m_Type).Use(Price);
        }

        private CurrencyState GetState(CurrencyType type) {
            switch (type) {
                case CurrencyType.Energy: return GameState.Fighter.Energy;
                case CurrencyType.Soft: return GameState.User.Soft;
                case CurrencyType.Hard: return GameState.User.Hard;
                // Real currency maps to a new CurrencyState rather than to any player balance.
                case CurrencyType.Real: return new CurrencyState();
            }

            return new CurrencyState();
        }

        private int GetPrice() {
            // The ascending sort puts the smallest discount at index 0. With 0.1 and 0.3 queued,
            // only 0.1 applies.
            m_Discounts.Sort();

            var discount = m_Discounts.Count > 0 ? m_Discounts[0] : 0f;
            var value    = 0f;

            switch (m_Type) {
                case CurrencyType.Energy: value = (float)m_Value * (1f - discount); break;
                case CurrencyType.Soft:
                case CurrencyType.Hard:
                // Energy is only truncated by the int cast: 10 at 0.25 gives 7.5, which is
                // returned as 7. Every other type, Real included, goes through RoundUpTo(5f)
                // before the cast.
                default:                  value = (m_Value * (1f - discount)).RoundUpTo(5f); break;
            }

            return (int)value;
        }
    }
}
