/*
 * Sells currency packs made of parallel lists of currency types and amounts. A pack is paid for
 * with an in-game currency or, when its cost is Real, through an in-app product attached later by
 * LinkIap. Purchase spends the cost, then credits each type/amount pair to the fighter's or user's
 * balance and reports each one to analytics.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class CurrencyProduct : Product
{
    [SerializeField]
    List<CurrencyType> m_Types;
    [SerializeField]
    List<int> m_Values;
    [SerializeField]
    ProductLabel m_Label;
    
    public CurrencyProduct()
    {

    }

    /// <summary>
    /// More than one currency type makes a bundle, and GetMainType then reports Real.
    /// </summary>
    public bool IsBundle { get { return Count > 1; } }
    public int Count { get { return m_Types.Count; } }
    public IAPProduct Iap { get; private set; }

    /// <summary>
    /// Only Real-cost packs have a price string: the linked IAP's price, or "Currently unavailable"
    /// before LinkIap has run. Any other cost type gives an empty string.
    /// </summary>
    public string GetRealPriceFormat()
    {
        if (Cost.Type == CurrencyType.Real)
        {
            if (Iap != null)
                return this.Iap.price;
            return "Currently unavailable";
        }
        return string.Empty;
    }

    /// <summary>
    /// Does nothing, and never calls back, unless the cost is Real and an IAP is linked.
    /// </summary>
    public void PurchaseIap(Action<bool> callback)
    {
        if (Cost.Type == CurrencyType.Real)
        {
            if (Iap != null)
                Singleton<Billing>.Instance.Purchase(this, callback);
        }
    }

    public override void Purchase()
    {
        base.Purchase();
        if (m_Cost.Type == CurrencyType.Hard)
            Singleton<MMAFAnalytics>.Instance.PurchaseSoftCurrency(Id, m_Cost.Price);

        for (int i = 0; i < m_Types.Count; i++)
        {
            var reward = GetReward(i);
            GetState(reward.A).Add(reward.B);
            Singleton<MMAFAnalytics>.Instance.PurchaseCurrency(Id, reward.A, reward.B);
        }
    }

    public override bool IsOwned() { return false; }
    public bool HasLabel(ProductLabel label) { return m_Label == label; }



    public CurrencyType GetMainType()
    {
        if (IsBundle)
            return CurrencyType.Real;
        return m_Types[0];
    }

    public bool IsType(CurrencyType type) { return m_Types.Contains(type); }

    public static GameData Tab(CurrencyType type)
    {
        return new GameData(type.ToString().ToLower(), typeof(CurrencyProduct));
    }

    /// <summary>
    /// Wraps the index with modulo; with 2 types, i = 3 reads pair 1. m_Values needs at least as
    /// many entries as m_Types, and an empty m_Types throws DivideByZeroException.
    /// </summary>
    public Tuple<CurrencyType, int> GetReward(int i)
    {
        i = i % m_Types.Count;
        return Tuple.Create(m_Types[i], m_Values[i]);
    }

    /// <summary>
    /// Energy and Soft go to the fighter and Hard to the user. Any other type falls back to the
    /// fighter's Soft balance.
    /// </summary>
    CurrencyState GetState(CurrencyType type)
    {
        switch (type)
        {
            default: return GameState.Fighter.Soft;
            case CurrencyType.Energy: return GameState.Fighter.Energy;
            case CurrencyType.Soft: return GameState.Fighter.Soft;
            case CurrencyType.Hard: return GameState.User.Hard;
        }
    }

    public void LinkIap(GoogleSkuInfo googleSku)
    {
        Iap = new IAPProduct(googleSku);
    }
}
