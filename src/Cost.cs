/*
 * Describes a price in one currency with an optional fractional discount. It checks or spends that
 * price against the matching balance held in GameState. Price applies the discount on every read,
 * and CanAfford and Spend both reach the balance through GetState.
 */
using UnityEngine;

[System.Serializable]
public class Cost
{
	#region Fields

	[SerializeField]
	private CurrencyType m_Type;

	[SerializeField]
	private int m_Value;

	[SerializeField]
	private float m_Discount;

	#endregion

	#region Constructors

	public Cost ()
	{
		m_Type = CurrencyType.Real;
		m_Value = 0;
		m_Discount = 0f;
	}

	public Cost ( CurrencyType type, int price ) : this()
	{
		m_Type = type;
		m_Value = price;
	}

	#endregion

	#region Properties

	public bool OnSale { get { return m_Discount > 0f; } }

	public int Price { get { return GetPrice(); } }

	public CurrencyType Type { get { return m_Type; } }

	#endregion

	#region Methods

	public bool CanAfford ()
	{
		return Price <= GetState(m_Type).Get();
	}

	public void Spend ()
	{
		GetState ( m_Type ).Use ( Price );
	}

	/// <summary>
	/// Real has no stored balance, so it gets a new CurrencyState and nothing spent on it is kept.
	/// Unlisted types fall back to the fighter's soft currency.
	/// </summary>
	private CurrencyState GetState ( CurrencyType type )
	{
		switch ( type )
		{
			case CurrencyType.Energy:
			{
				return GameState.Fighter.Energy;
			}
			case CurrencyType.Soft:
			{
				return GameState.Fighter.Soft;
			}
			case CurrencyType.Hard:
			{
				return GameState.User.Hard;
			}
			case CurrencyType.Real:
			{
				return new CurrencyState ();
			}
			default:
			{
				return GameState.Fighter.Soft;
			}
		}
	}

	/// <summary>
	/// Energy truncates the discounted value: 10 at a 0.15 discount gives 8.5, then 8. Every other
	/// type passes the discounted value through RoundUpTo(5f) before the int cast.
	/// </summary>
	private int GetPrice ()
	{
		switch ( m_Type )
		{
			case CurrencyType.Energy:
			{
				return ( int )( m_Value * ( 1f - m_Discount ) );
			}
			case CurrencyType.Soft:
			case CurrencyType.Hard:
			default:
			{
				return ( int )( ( m_Value * ( 1f - m_Discount ) ).RoundUpTo ( 5f ) );
			}
		}	
	}

	#endregion
}
