/*
 * Holds one shop sub-department's products, filters and sorts them for display by view mode, and
 * forwards campaigns to each product. LinkProducts must run before the other product methods,
 * because it builds the list and the id dictionary they read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class SubDepartment : GameData, ICampaignable {
        [SerializeField] private ProductLabel m_Label;
        [SerializeField] private bool         m_Available;
        [SerializeField] private bool         m_IsEquipment;

        private Dictionary<string, BrowseableProduct> m_ProductDictionary;
        private List<BrowseableProduct>               m_ProductList;

        public bool IsAvailable {
            get { return m_Available; }
        }

        public bool HasLabel(ProductLabel label) {
            return m_Label == label;
        }

        public void ApplyCampaign(StockCampaign discount) {
            m_ProductList.ForEach(p => p.ApplyCampaign(discount));
        }

        public BrowseableProduct GetProduct(string id) {
            if (m_ProductDictionary.ContainsKey(id)) {
                return m_ProductDictionary[id];
            }

            return null;
        }

        public List<BrowseableProduct> GetProducts() {
            return m_ProductList.Clone();
        }

        public List<BrowseableProduct> GetProducts(ProductViewMode mode,
                                                   ShopSort sort = ShopSort.PriceAscending) {
            var products = GetProducts();

            // In every view except Owned, unavailable products and products of other teams are
            // dropped, using the fighter's current team.
            if (mode != ProductViewMode.Owned) {
                products.RemoveAll(p => !p.IsAvailable());

                Team currentTeam = GameState.Fighter.Team.CurrentTeam;
                FighterEquipper.RemoveOtherTeams(currentTeam, products);
            }

            // Everything skips the ownership filter. Owned keeps only owned products, and any
            // other mode keeps only unowned ones.
            if (mode != ProductViewMode.Everything) {
                var owned = mode == ProductViewMode.Owned;
                products.RemoveAll(p => p.IsOwned() != owned);
            }

            products.Sort((x, y) => x.BySortType(y, sort));

            // Until the tutorial is complete, the product "brp796" is moved to the front if it is
            // present. This happens after sorting, so the sort order cannot push it back.
            if (!PrefabSingleton<TutorialManager>.Instance.IsComplete()) {
                var look = products.FindById("brp796");
                if (look != null) {
                    products.Remove(look);
                    products.Insert(0, look);
                }
            }

            return products;
        }

        public void LinkProducts(List<BrowseableProduct> products) {
            // Keeps only the products that report membership in this sub-department's id.
            m_ProductList = products.FindAll(eq => eq.IsInSubDepartment(m_Id));

            m_ProductDictionary = m_ProductList.ConvertToDict();
        }
    }
}
