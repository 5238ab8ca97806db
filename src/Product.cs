/*
 * Base for every store item: it holds a cost and a store flag, bases availability on that flag and
 * purchase on affordability, spends the cost on purchase and leaves ownership to subclasses.
 */
using UnityEngine;

public abstract class Product : GameData
{
    [SerializeField]
    protected Cost m_Cost;
    [SerializeField]
    bool m_Available;

    protected Product()
    {

    }

    public bool AvailableInStore { get { return m_Available; } }
    public Cost Cost { get { return m_Cost; } }

    public abstract bool IsOwned();

    public virtual bool IsAvailable()
    {
        if (!m_Available)
            return false;

        return true;
    }

    public virtual bool CanPurchase()
    {
        return m_Cost.CanAfford();
    }

    public virtual void Purchase()
    {
        m_Cost.Spend();
    }
}
