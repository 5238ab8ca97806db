/*
 * Tracks one currency's current amount and cap, clamps every change, and persists it through
 * GameState. Initialise picks the type and takes the cap and starting amount from the two static
 * tables. Add, Use, IncreaseMax and IncreaseToMax then change the values and call Save, which
 * writes to the cache only or to cache and server depending on which owner holds this instance.
 * Serialise writes a hash of Current, the type and a fixed constant, and Deserialise recomputes it
 * and sets GameState.Cheated on a mismatch.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LanbeTia.Unity.Json;
using LanbeTia.Common;

using ExtensionMethods = LanbeTia.Common.Extensions;

public class CurrencyState : ISerialisable, IDeserialisable
{
	public const int CurrVal = 325772;
	/// <summary>
	/// Absolute caps per type; IncreaseMax never lifts Max above these.
	/// </summary>
	private static readonly Dictionary<CurrencyType, int> Maximum = new Dictionary<CurrencyType, int>()
	{
		{ CurrencyType.Energy, 15 },
		{ CurrencyType.Hard, 9999999 },
		{ CurrencyType.Soft, 9999999 },
	};

	/// <summary>
	/// Initial amounts per type; for Energy the starting value is also the initial Max.
	/// </summary>
	private static readonly Dictionary<CurrencyType, int> Starting = new Dictionary<CurrencyType, int>()
	{
		{ CurrencyType.Energy, 10 },
		{ CurrencyType.Hard, 25 },
		{ CurrencyType.Soft, 1250 },
	};

	private CurrencyType m_Type;

	public CurrencyState()
	{
	}

	#region Accessors

	public int Missing
	{
		get
		{
			return Max - Current;
		}
	}

	public int Current { get; private set; }
	public int Max { get; private set; }

	#endregion

	#region Set Values

	/// <summary>
	/// Current is zeroed before ResetMax and set to the starting amount afterwards without
	/// clamping, so Energy gets Max 10 and Current 10, and Soft gets Max 9999999 and Current 1250.
	/// Nothing is saved here.
	/// </summary>
	public void Initialise(CurrencyType type)
	{
		m_Type = type;
		Current = 0;
		ResetMax();
		Current = Starting[m_Type];
	}

	public int Get()
	{
		return Current;
	}

	/// <summary>
	/// A negative value lowers the cap, and the result stays within 0 and the type's Maximum:
	/// Energy Max 14 plus 5 gives 15. Current is not clamped again, so it can sit above a lowered
	/// Max until the next Add or Use.
	/// </summary>
	public void IncreaseMax(int value)
	{
		Max = MathsExtensions.Clamp(Max + value, 0, Maximum[m_Type]);
		Save();
	}

	public void IncreaseToMax()
	{
		Current = Max;
		Save();
	}

	/// <summary>
	/// The result is kept between 0 and Max, so Current 8 with Max 10 plus 5 gives 10.
	/// </summary>
	public void Add(int value)
	{
		Current = MathsExtensions.Clamp(Current + value, 0, Max);
		Save();
	}

	/// <summary>
	/// Using more than is held drops Current to 0 rather than below it, so callers must compare
	/// Current first if they need to know it was affordable.
	/// </summary>
	public void Use(int value)
	{
		Current = MathsExtensions.Clamp(Current - value, 0, Max);
		Save();
	}

	#endregion

	public bool IsMax()
	{
		if (Current >= Max)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only Energy has a cap that can grow; every other type sits at its absolute Maximum.
	/// </summary>
	private void ResetMax()
	{
		Max = m_Type == CurrencyType.Energy ? Starting[m_Type] : Maximum[m_Type];
	}

	#region Serialisation

	/// <summary>
	/// Reference equality finds which owner holds this instance. Hard belongs to User and also goes
	/// to the server, while Soft and Energy belong to Fighter and go to the cache only. An instance
	/// attached to none of these is never saved.
	/// </summary>
	public void Save()
	{
		if (GameState.User != null && GameState.User.Hard != null && GameState.User.Hard == this)
		{
			GameState.SaveToCache();
			GameState.SaveToServer();
		}
		else if (GameState.Fighter != null && GameState.Fighter.Soft != null && GameState.Fighter.Soft == this)
		{
			GameState.SaveToCache();
		}
		else if (GameState.Fighter != null && GameState.Fighter.Energy != null && GameState.Fighter.Energy == this)
		{
			GameState.SaveToCache();
		}
	}

	public JsonObject Serialise()
	{
		Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

		dict.Add("current", Current.ToJson());
		dict.Add("max", Max.ToJson());
		dict.Add("type", ((int)m_Type).ToJson());
		dict.Add("hash", GetHash().ToJson());

		return dict.ToJson();
	}

	/// <summary>
	/// The stored Max is kept only for Energy; other types get their cap from the table. The hash
	/// check is skipped once GameState.AttemptedLoad is true, and data with no hash key is
	/// accepted.
	/// </summary>
	public void Deserialise(JsonObject json)
	{
		Max = json["max"].Int;
		Current = json["current"].Int;
		m_Type = json["type"].Int.ToEnum<CurrencyType>();

		if(m_Type != CurrencyType.Energy)
		{
			ResetMax();
		}

		if(GameState.AttemptedLoad == false)
		{
			if(json.Contains("hash"))
			{
				string hash = json["hash"].String;

				if(GetHash() != hash)
				{
					Debug.LogError("Currency : " + m_Type + " has been tampered with!");
					GameState.Cheated = true;
				}
			}
		}
	}

	/// <summary>
	/// Max is not part of the hash, so only Current and the type are checked.
	/// </summary>
	private string GetHash()
	{
		return (Current + CurrVal + (int)m_Type).HashToMD5();
	}
	#endregion
}
