/*
 * Maps a CurrencyType to its inspector-assigned sprite; any unlisted value falls back to the soft
 * currency sprite rather than null.
 */
using System;
using UnityEngine;

[Serializable]
public class CurrencySprites
{
    [SerializeField] private Sprite m_Energy;
	[SerializeField] private Sprite m_Hard;
	[SerializeField] private Sprite m_Soft;

    public Sprite GetImage(CurrencyType type)
	{
	    switch (type)
	    {
            case CurrencyType.Energy : return m_Energy;
			case CurrencyType.Hard   : return m_Hard;
			case CurrencyType.Soft   : return m_Soft;
			default : return m_Soft;
		}
	}
}
