/*
 * Asset that holds the whole shop catalogue and builds the lookup tables the rest of the game
 * queries. OnEnable first links products and builds dictionaries keyed by sub-department, brand,
 * product and variation id. It then resolves bundle contents, picks the starting items, and
 * finally loads saved campaigns and applies them, in that order because each step reads tables
 * built by the one before. Afterwards the Get and Find methods answer catalogue queries,
 * ValidateAndRemapEquipment repairs saved equipment id lists, and AddCampaigns merges new
 * campaigns, reapplies them and saves them.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    public class StockData : ScriptableObject
    {
        [SerializeField]
        private List<Department> m_Departments;

        [SerializeField]
        private List<EquipmentProduct> m_Equipment;

        [SerializeField]
        private List<EquipmentBundle> m_Bundles;

        [SerializeField]
        private List<NicknameProduct> m_Nicknames;

        [SerializeField]
        private List<CurrencyProduct> m_Currency;

        [SerializeField]
        private List<SkinColour> m_Skins;

        [SerializeField]
        private List<BodyType> m_Bodies;

        [SerializeField]
        private List<string> m_StartingIds;

        [SerializeField]
        private List<EquipmentAnimation> m_EquipmentAnimations;

        [SerializeField]
        private List<EquipmentCombo> m_EquipmentCombos;

        /// <summary>
        /// Maps an old equipment id to its replacement id. Only ValidateAndRemapEquipment reads it.
        /// </summary>
        [SerializeField]
        private StringStringMap m_RemappedIds;

        /// <summary>
        /// Equipment, bundles, skins and nicknames together. Campaigns are cleared from and applied
        /// to this set.
        /// </summary>
        private List<BrowseableProduct> m_BrowseableProducts;

        private List<EquipmentProduct> m_StartingEquipment;

        private List<NicknameProduct> m_StartingNicknames;
        
        private List<StockCampaign> m_Campaigns;

        /// <summary>
        /// Keyed by the unchanged Brand enum name, so a Brand campaign id must match that name, not
        /// the lower-case BrandId.
        /// </summary>
        private Dictionary<string, List<BrowseableProduct>> m_BrandDictionary;

        private Dictionary<string, SubDepartment> m_SubDepartmentDictionary;

        private Dictionary<string, BrowseableProduct> m_BrowseableDictionary;

        /// <summary>
        /// Also the table that bundle contents are resolved against, so a bundle can only contain
        /// equipment, not skins or other bundles.
        /// </summary>
        private Dictionary<string, EquipmentProduct> m_EquipmentDictionary;

        private Dictionary<string, EquipmentBundle> m_BundleDictionary;

        private Dictionary<string, SkinColour> m_SkinDictionary;

        /// <summary>
        /// Variation ids of all equipment, bundles and skins, used to tell known ids from ones that
        /// need a remap.
        /// </summary>
        private HashSet<string> m_AllEquipmentIds;
        
        public List<EquipmentProduct> StartingEquipment
        {
            get
            {
                return m_StartingEquipment.Clone();
            }
        }
        
        public List<NicknameProduct> StartingNicknames
        {
            get
            {
                return m_StartingNicknames.Clone();
            }
        }
        
        public List<EquipmentProduct> Equipment
        {
            get
            {
                return m_Equipment.Clone();
            }   
        }

        public List<NicknameProduct> Nicknames
        {
            get
            {
                return m_Nicknames.Clone();
            }
        }

        public List<CurrencyProduct> Currency
        {
            get
            {
                return m_Currency.Clone();
            }
        }

        public List<SkinColour> Skins
        {
            get
            {
                return m_Skins;
            }
        }

        public List<BodyType> Bodies
        {
            get
            {
                return m_Bodies;
            }
        }

        public void OnEnable()
        {
            // Link
            List<EquippableProduct> equippables = new List<EquippableProduct>();
            m_Equipment.ForEach(e => equippables.Add(e));
            m_Bundles.ForEach(b => equippables.Add(b));
            m_Skins.ForEach(s => equippables.Add(s));
            // Equippables are enabled before their Variations are read further down.
            equippables.ForEach(b => b.OnEnable());

            // Bundle browseable products
            m_BrowseableProducts = new List<BrowseableProduct>();
            equippables.ForEach(b => m_BrowseableProducts.Add(b));
            m_Nicknames.ForEach(b => m_BrowseableProducts.Add(b));
            // Each sub-department receives the full browseable list to link its products from.
            m_Departments.ForEach(d => d.Children.ForEach(s => s.LinkProducts(m_BrowseableProducts)));

            //Validate equipment combos
            m_EquipmentCombos.ForEach(c => c.OnEnable());

            // Build dictionaries
            m_BrandDictionary = new Dictionary<string, List<BrowseableProduct>>();
            m_SubDepartmentDictionary = new Dictionary<string, SubDepartment>();
            m_EquipmentDictionary = new Dictionary<string, EquipmentProduct>();
            m_BundleDictionary = new Dictionary<string, EquipmentBundle>();
            m_SkinDictionary = new Dictionary<string, SkinColour>();

            var brandList = Utilities.GetValues<Brand>();
            // Every enum value gets an entry, possibly an empty list, so a Brand campaign for any
            // brand finds a key.
            brandList.ForEach(b => m_BrandDictionary.Add(b.ToString(), m_BrowseableProducts.FindAll(br => br.Brand == b)));

            m_BrowseableDictionary = m_BrowseableProducts.ConvertToDict();

            m_Departments.ForEach(d => d.Children.ForEach(s => m_SubDepartmentDictionary.Add(s.Id, s)));

            // Maps each variation id to its parent product. Dictionary.Add throws on a repeated
            // key, so a variation id shared by two equipment products stops OnEnable here, and the
            // same holds for the bundle and skin tables below.
            m_Equipment.ForEach(brp => brp.Variations.ForEach(eqp => m_EquipmentDictionary.Add(eqp.Id, brp)));

            m_Bundles.ForEach(brb => brb.Variations.ForEach(eqb => m_BundleDictionary.Add(eqb.Id, brb)));

            m_Skins.ForEach(brs => brs.Variations.ForEach(skp => m_SkinDictionary.Add(skp.Id, brs)));
            
            // Hash IDs
            m_AllEquipmentIds = new HashSet<string>();
            equippables.ForEach(p => p.Variations.ForEach(v => m_AllEquipmentIds.Add(v.Id)));

            // Bundles
            m_Bundles.ForEach(eqb => eqb.LinkContents(m_EquipmentDictionary));

            // Starting data
            m_StartingEquipment = m_Equipment.FindAll(eq => m_StartingIds.Contains(eq.Id));
            m_StartingNicknames = m_Nicknames.FindAll(n => n.IsStarting == true);

            // Campaigns
            m_Campaigns = Prefs.GetDiscounts();
            // Runs last, after every table that campaign ids are looked up in has been built.
            OnCampaignsUpdated();
        }

        public List<GameData> GetSplashAdverts()
        {
            var adverts = new List<GameData>();

            var subDepartments = m_Departments
                .Extract(d => d.Children)
                .Flatten();
            var allHotSubDepartments = subDepartments.FindAll(s => s.HasLabel(ProductLabel.Hot));
            // Takes at most two hot sub-departments in shuffled order: with five hot ones, two are
            // picked; with one, only that one.
            var hotSubDepartments = Extensions.Shuffle(allHotSubDepartments).GetRange(0, Mathf.Min(allHotSubDepartments.Count, 2));
            var hotCurrency = m_Currency.FindAll(c => c.HasLabel(ProductLabel.Hot));

            hotSubDepartments.ForEach(s => adverts.Add(s));
            // One random hot currency pack is always appended after the sub-departments.
            adverts.Add(hotCurrency.GetRandom());

            return adverts;
        }

        //Currency
        public List<CurrencyProduct> GetRealProducts()
        {
            return m_Currency.FindAll(c => c.Cost.Type == CurrencyType.Real && c.Cost.Price > 0);
        }

        public List<CurrencyProduct> GetSalePacks(bool filterByPurchased)
        {
            var salePacks = m_Currency.FindAll(c => c.IsSalePack);
            // Ascending, so a lower SalePriority is listed first.
            salePacks.Sort(delegate (CurrencyProduct x, CurrencyProduct y)
            {
                return x.SalePriority.CompareTo(y.SalePriority);
            });

            if (filterByPurchased)
            {
                var firstTime = GameState.User.FirstTime;
                // Drops packs the player has already bought, judged by each pack's id.
                salePacks.RemoveAll(p => firstTime.HasBoughtSalePack(p.Id));
            }

            return salePacks;
        }

        //Departments
        public List<Department> GetDepartments()
        {
            return m_Departments.FindAll(d => d.IsAvailable);
        }

        public Department FindDepartment(SubDepartment sub)
        {
            // Returns null when no department lists this sub-department.
            return m_Departments.Find(d => d.Children.Contains(sub));
        }

        // Nicknames
        public NicknameProduct GetNickname(string id)
        {
            return m_Nicknames.FindById(id);
        }

        public NicknameProduct GetNicknameByName(string name)
        {
            return m_Nicknames.Find(n => n.Name == name);
        }

        // Shop equip
        public EquippableVariant GetEquipmentVariant(string variationId)
        {
            // Goes from the variation id to its parent product, then from that product back to the
            // variant, and gives null for unknown ids. The bundle and skin lookups below follow
            // the same path with their own tables.
            if (m_EquipmentDictionary.ContainsKey(variationId))
            {
                return m_EquipmentDictionary[variationId].GetVariant(variationId);
            }
            return null;
        }

        public EquippableVariant GetBundleVariant(string variationId)
        {
            if (m_BundleDictionary.ContainsKey(variationId))
            {
                return m_BundleDictionary[variationId].GetVariant(variationId);
            }
            return null;
        }

        public EquippableVariant GetSkinVariant(string variationId)
        {
            if (m_SkinDictionary.ContainsKey(variationId))
            {
                return m_SkinDictionary[variationId].GetVariant(variationId);
            }
            return null;
        }

        public List<EquippableVariant> GetEquipmentOnLayer(EquipmentLayer layer)
        {
            var eqpOnLayer = m_Equipment.FindAll(p => p.Layer == layer);
            // Each product's variations become variants, giving a list of lists that Flatten joins
            // into one.
            var variants = eqpOnLayer.Extract(p => p.Variations.Extract(v => p.GetVariant(v.Id)));
            return variants.Flatten();
        }

        public EquippableProduct GetAllSkins()
        {
            var variations = new List<EquippableVariation>();
            foreach (var s in m_Skins)
            {
                // Uses the second variation of each skin, so every skin needs at least two and
                // m_Skins must not be empty. The result is built from the first skin plus these
                // variations.
                variations.Add(s.Variations[1]);
            }

            return EquippableProduct.CreateSkin(m_Skins[0], variations);
        }

        public List<EquipmentType> GetVisible(List<EquippableVariant> equipped, string body)
        {
            var visible = new List<EquipmentType>();
            // These are the types of what is equipped. Each combo then reports the types it hides
            // for this set and body.
            var types = equipped.Extract(e => e.Type).ToHash();
            for (int i = 0; i < m_EquipmentCombos.Count; i++)
            {
                var hidden = m_EquipmentCombos[i].GetHiddenTypes(types, body);
                for (int j = 0; j < hidden.Count; j++)
                {
                    // Only new types are added, so the result holds each hidden type once, even
                    // when several combos report it.
                    if (!visible.Contains(hidden[j]))
                    {
                        visible.Add(hidden[j]);
                    }
                }
            }
            return visible;
        }

        public EquipmentAnimation FindEquipmentAnimation(EquipmentProduct equipment)
        {
            return m_EquipmentAnimations.Find(a => a.Matches(equipment));
        }

        public List<string> ValidateAndRemapEquipment(List<string> eqpIds, UserProfile user)
        {
            var unavailable = new List<string>();
            // Edits eqpIds in place. Known ids stay. Unknown ids with a remap entry are replaced.
            // The rest are removed and returned.
            for (int i = 0; i < eqpIds.Count; i++)
            {
                if (!m_AllEquipmentIds.Contains(eqpIds[i]))
                {
                    if (m_RemappedIds.ContainsKey(eqpIds[i]))
                    {
                        MMAFAnalytics.Instance.OnEquipmentRemapped(eqpIds[i], m_RemappedIds[eqpIds[i]], user.Id);
                        eqpIds[i] = m_RemappedIds[eqpIds[i]];
                    }
                    else
                    {
                        MMAFAnalytics.Instance.OnEquipmentRemapFailed(eqpIds[i], user.Id);
                        unavailable.Add(eqpIds[i]);
                        eqpIds.RemoveAt(i);
                        // Stepping back keeps the index on the element that slid into the removed
                        // slot. For [a, x, b] with x removed, i returns to 1, so b is checked
                        // next.
                        i--;
                    }
                }
            }
            // Distinct collapses an unknown id that appeared more than once.
            return unavailable.Distinct().ToList();
        }
        
        //Campaigns
        public void AddCampaigns(List<StockCampaign> discounts)
        {
            // Merges, reapplies and then saves, so the stored list is already filtered and
            // deduplicated.
            m_Campaigns.AddRange(discounts);
            OnCampaignsUpdated();
            Prefs.SetCampaigns(m_Campaigns);
        }

        private void OnCampaignsUpdated()
        {
            // Remove ended campaigns and identical campaigns
            m_Campaigns.RemoveAll(c => !c.IsActive);
            // Identical means an equal GetHash value, and the earliest campaign in the list is the
            // one kept.
            m_Campaigns = m_Campaigns.GroupBy(c => c.GetHash()).Select(g => g.First()).ToList();

            // Clear all campaigns
            m_BrowseableProducts.ForEach(b => b.ClearCampaigns());

            for (int i = 0; i < m_Campaigns.Count; i++)
            {
                var campaign = m_Campaigns[i];

                // Dictionary lookups below throw KeyNotFoundException for an id with no entry. A
                // campaign type not listed here is skipped.
                if (campaign.Type == StockCampaignType.Department)
                {
                    m_Departments.FindById(campaign.Id).ApplyCampaign(campaign);
                }
                else if (campaign.Type == StockCampaignType.SubDepartment)
                {
                    m_SubDepartmentDictionary[campaign.Id].ApplyCampaign(campaign);
                }
                else if (campaign.Type == StockCampaignType.Product)
                {
                    campaign.Apply(m_BrowseableDictionary[campaign.Id]);
                }
                else if (campaign.Type == StockCampaignType.Variation)
                {
                    // A variation campaign is keyed by variation id but applied to the whole
                    // parent equipment product.
                    campaign.Apply(m_EquipmentDictionary[campaign.Id]);
                }
                else if (campaign.Type == StockCampaignType.Brand)
                {
                    // Applied to every browseable product of that brand. An empty list applies
                    // nothing.
                    m_BrandDictionary[campaign.Id].ForEach(b => campaign.Apply(b));
                }
                else if (campaign.Type == StockCampaignType.Global)
                {
                    m_BrowseableProducts.ForEach(b => campaign.Apply(b));
                }
            }
        }

        public void LinkRewards(Dictionary<string, Reward> rewards)
        {
            // Must run before any pack's Reward is read, because rewards are not part of the
            // serialized data.
            m_Currency.ForEach(c => c.LinkRewards(rewards));
        }
    }

    [Serializable]
    public class StringStringMap : Map<string, string> { }
}
