/*
 * Base for shop products that can be filtered by sub-department, brand and unlock level, and that
 * stock campaigns act on. ApplyCampaign hands this product to the campaign. ToggleCampaignState
 * can force availability on or off. ClearCampaigns drops both cost discounts and that forced
 * state, so the next round of campaigns starts from the base values.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public abstract class BrowseableProduct : Product, ICampaignable
    {
        [SerializeField]
        private List<string> m_SubDepartments;

        [SerializeField]
        private ProductRequirement m_Unlock;

        [SerializeField]
        private ProductLabel m_Label;

        [SerializeField]
        private Brand m_Brand;

        /// <summary>
        /// Null means no campaign has set availability, so Available falls back to the base rule.
        /// </summary>
        private bool? m_CampaignState;

        public string BrandId
        {
            get
            {
                // Lower-case enum name. StockData keys its brand table by the unchanged enum name
                // instead.
                return m_Brand.ToString().ToLower();
            }
        }

        public int UnlockLevel
        {
            get
            {
                return m_Unlock.Level;
            }
        }

        public ProductLabel Label
        {
            get
            {
                return m_Label;
            }
        }

        public Brand Brand
        {
            get
            {
                return m_Brand;
            }
        }

        protected override bool Available
        {
            get
            {
                // A campaign state that has been set wins over the base rule, even when it is
                // false.
                return m_CampaignState ?? base.Available;
            }
        }

        public virtual void ApplyCampaign(StockCampaign campaign)
        {
            campaign.Apply(this);
        }

        public virtual void ClearCampaigns()
        {
            // StockData calls this on every browseable product before reapplying campaigns, so
            // discounts do not pile up across updates.
            m_Cost.ClearDiscounts();
            m_CampaignState = null;
        }

        public void ToggleCampaignState(bool state)
        {
            m_CampaignState = state;
        }

        public override bool IsAvailable()
        {
            if (!base.IsAvailable()) return false;
            return true;
        }

        public override bool IsLocked()
        {
            // Ownership is checked first, so an owned product never reports locked, even if its
            // unlock requirement is unmet.
            if (IsOwned()) return false;
            if (base.IsLocked()) return true;
            if (m_Unlock.IsLocked()) return true;
            return false;
        }
        public override void Purchase()
        {
        }

        /// <summary>
        /// Orders products for the shop: by price either way, nicknames by name, and newest as the
        /// highest id number first.
        /// </summary>
        public int BySortType(BrowseableProduct other, ShopSort sort)
        {
            switch (sort)
            {
                case ShopSort.PriceAscending: return Cost.Price.CompareTo(other.Cost.Price);
                case ShopSort.PriceDescending: return other.Cost.Price.CompareTo(Cost.Price);
                case ShopSort.Nicknames: return Comparisons.ByName(this, other);
                default: return Comparisons.Alphanumeric(other.Id, Id);
            }
        }

        public bool IsInSubDepartment(string subDepartmentId)
        {
            // Matches exact sub-department ids from the serialized list.
            return m_SubDepartments.Contains(subDepartmentId);
        }

        public void LoadBrandLogo(MonoBehaviour host, Action<Sprite> callback, string suffix)
        {
            LoadImage(host, typeof(Brand).Name.ToLower(), BrandId, BrandId, callback);
        }
    }
}
