/*
 * Resolves offence and defence icons from either a Category or a SparringType, with the
 * SparringType overload delegating to the Category one.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[Serializable]
public class CategorySprites
{
    [SerializeField] private Sprite m_Offence;
    [SerializeField] private Sprite m_Defence;

    public Sprite GetImage(Category category)
    {
        switch (category)
        {
            case Category.Offence: return m_Offence;
            case Category.Defence: return m_Defence;
            case Category.None:
            default: return null;
        }
    }

    public Sprite GetImage(SparringType type)
    {
        switch (type)
        {
            case SparringType.Offence: return GetImage(Category.Offence);
            case SparringType.Defence: return GetImage(Category.Defence);
            // Discipline and GateKeeper sparring have no category icon and return null, as does
            // Category.None.
            case SparringType.Discipline:
            case SparringType.GateKeeper:
            default: return null;
        }
    }
}
