/*
 * Describes a fighter nickname that can be bought: its cost, rarity, category and whether it is a
 * starting nickname. Ownership is not stored on this object; it is read from and written to the
 * current fighter's nickname state through GameState.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[Serializable]
public class FighterNickname : GameData {

    [SerializeField]
    private Cost m_Cost;
    [SerializeField]
    private Rarity m_Rarity;
    [SerializeField]
    private bool m_IsStarting;
    [SerializeField]
    private string m_Category;

    public bool IsStarting {
        get {
            return m_IsStarting;
        }
    }

    public Cost Cost {
        get {
            return m_Cost;
        }
    }

    #region Editor Filter Methods

    public bool IsInCategory (string category) {
        return m_Category == category;
    }

    #endregion

    #region Validation Methods

    public bool CanAfford () {
        return m_Cost.CanAfford();
    }

    #endregion

    #region Purchase Methods

    /// <summary>
    /// Spends the cost first and then records ownership. Purchase does no affordability check of
    /// its own; CanAfford is the separate check.
    /// </summary>
    public void Purchase () {
        m_Cost.Spend();
        GameState.Fighter.Nickname.OwnNickname(Id);
    }

    #endregion

    #region State Methods

    public bool IsOwned () {

        // When no fighter is loaded, the nickname counts as not owned.
        if (GameState.Fighter != null) {
            return GameState.Fighter.Nickname.HasNickname(m_Id);
        }

        return false;
    }

    public bool IsLocked () {

        // Locked means unowned with a price of zero. For example, an unowned nickname priced 0 is
        // locked, while one priced 100 is not locked and can be bought.
        return !IsOwned() && m_Cost.Price == 0;
    }

    #endregion
}
