/*
 * Shop packs that grant one or more amounts of currency, priced either in game currency or as a
 * store purchase. m_Types and m_Values are parallel lists, read pairwise by GetReward. Purchase
 * adds each pair to the matching player currency and then saves the game state. LinkIap and
 * LinkRewards must run after loading to fill Iap and Reward, which stay null until then.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class CurrencyProduct : Product
    {
        [UnityEngine.SerializeField]
        private List<CurrencyType> m_Types;

        [UnityEngine.SerializeField]
        private List<int> m_Values;

        [UnityEngine.SerializeField]
        private ProductLabel m_Label;

        [UnityEngine.SerializeField]
        private int m_SalePriority;

        [UnityEngine.SerializeField]
        private string m_RewardId;

        [UnityEngine.SerializeField]
        private IapId m_IapId;

        [NonSerialized]
        private Reward m_Reward;

        public bool IsIncentive
        {
            get
            {
                // A zero-priced store product counts as an incentive. StockData.GetRealProducts
                // leaves these out by requiring a price above zero.
                return m_Cost.Price == 0 && m_Cost.Type == CurrencyType.Real;
            }
        }

        public bool IsSalePack
        {
            get
            {
                return HasLabel(ProductLabel.Limited);
            }
        }

        public bool IsTutorial
        {
            get
            {
                return HasLabel(ProductLabel.New);
            }
        }

        public bool IsBundle
        {
            get
            {
                // Two or more currency entries make a bundle.
                return Count > 1;
            }
        }

        public int Count
        {
            get
            {
                return m_Types.Count;
            }
        }

        public string IapId
        {
            get
            {
                return m_IapId.Id;
            }
        }

        public InAppProduct Iap { get; private set; }

        public int SalePriority
        {
            get
            {
                return m_SalePriority;
            }
        }

        public Reward Reward
        {
            get
            {
                return m_Reward;
            }
        }

        public string GetRealPriceFormat()
        {
            if (Cost.Type == CurrencyType.Real)
            {
                // Iap is null when LinkIap found no matching store product or has not run yet.
                return Iap != null ? Iap.Price : "Currently unavailable";
            }
            // Packs paid with game currency have no store price text.
            return string.Empty;
        }
        
        public override void Purchase()
        {
            base.Purchase();

            if (m_Cost.Type == CurrencyType.Hard)
            {
                MMAFAnalytics.Instance.PurchaseHardCurrency(Id, m_Cost.Price);
            }
            
            // Each type and value pair is added in order. The server save runs once, after all of
            // them.
            for (int i = 0; i < m_Types.Count; i++)
            {
                var reward = GetReward(i);
                GetState(reward.A).Add(reward.B);

                MMAFAnalytics.Instance.PurchaseCurrency(Id, reward.A, reward.B);
            }

            GameState.SaveToServer(null);
        }
        
        public override bool IsOwned()
        {
            return false;
        }

        public bool HasLabel(ProductLabel label)
        {
            return m_Label == label;
        }

        public CurrencyType GetMainType()
        {
            // A bundle reports Real as its main type rather than any single currency it contains.
            return IsBundle ? CurrencyType.Real : m_Types[0];
        }

        public bool IsType(CurrencyType type)
        {
            return m_Types.Contains(type);
        }

        public global::Tuple<CurrencyType, int> GetReward(int i)
        {
            // Wraps the index, so with three types GetReward(4) returns the pair at index 1.
            // m_Types must not be empty, and m_Values needs at least as many entries.
            i = i % m_Types.Count;
            return global::Tuple.Create(m_Types[i], m_Values[i]);
        }

        private CurrencyState GetState(CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.Energy:
                    return GameState.Fighter.Energy;
                case CurrencyType.Soft:
                    return GameState.User.Soft;
                case CurrencyType.Hard:
                    return GameState.User.Hard;
                default:
                    // Any other type gets a fresh CurrencyState that this method does not keep
                    // anywhere, so Purchase adds to an object nothing else holds.
                    return new CurrencyState();
            }
        }

        public void LinkIap(List<InAppProduct> iaps)
        {
            // Matches on the id from m_IapId, which returns the Google id field.
            Iap = iaps.Find(i => i.ProductId == IapId);
            if (Iap == null)
            {
                UnityEngine.Debug.LogWarning("Couldn't find Iap for: " + IapId + "\n");
            }
        }

        public void LinkRewards(Dictionary<string, Reward> rewards)
        {
            if (!string.IsNullOrEmpty(m_RewardId))
            {
                // An id missing from the dictionary throws KeyNotFoundException. An empty id
                // leaves Reward null.
                m_Reward = rewards[m_RewardId];
            }
        }
    }

    [Serializable]
    public class IapId
    {
        [UnityEngine.SerializeField]
        private string m_AppleId;

        [UnityEngine.SerializeField]
        private string m_GoogleId;

        public string Id
        {
            get
            {
                return m_GoogleId;
            }
        }
    }
}
