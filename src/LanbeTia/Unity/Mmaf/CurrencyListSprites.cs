using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// A list of sprites for each currency, handed out in order: each GetImage of a currency gives
	/// the next one, e.g. the largest pile for first place, the next for second. The places are
	/// shared by every table until ClearIndices starts them again.
	/// </summary>
	[Serializable]
	public class CurrencyListSprites
	{
		private static readonly Dictionary<CurrencyType, int> Indices = new Dictionary<CurrencyType, int>();

		[SerializeField] private List<Sprite> m_Energy;
		[SerializeField] private List<Sprite> m_Hard;
		[SerializeField] private List<Sprite> m_Soft;

		public static void ClearIndices()
		{
			Indices.Clear();
		}

		/// <summary>
		/// Past the end of its list a currency keeps giving the last sprite. Unlisted currency types
		/// use the soft currency list.
		/// </summary>
		public Sprite GetImage(CurrencyType type)
		{
			List<Sprite> sprites = GetList(type);

			int index;
			Indices.TryGetValue(type, out index);
			Indices[type] = index + 1;

			return sprites.Count > 0 ? sprites[Mathf.Min(index, sprites.Count - 1)] : null;
		}

		private List<Sprite> GetList(CurrencyType type)
		{
			switch (type)
			{
				case CurrencyType.Energy: return m_Energy;
				case CurrencyType.Hard: return m_Hard;
				default: return m_Soft;
			}
		}
	}
}
