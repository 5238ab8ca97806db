using System.Text.RegularExpressions;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Sort orders shared by lists across the game, for List.Sort.
	/// </summary>
	public static class Comparisons
	{
		private static readonly Regex Numbers = new Regex(@"\d+|\D+");

		/// <summary>
		/// The button on the highest sort layer first.
		/// </summary>
		public static int BySortLayer(RectButton x, RectButton y)
		{
			return y.SortLayer.CompareTo(x.SortLayer);
		}

		public static int ByName<T>(T x, T y) where T : UnityEngine.Object
		{
			return string.CompareOrdinal(x.name, y.name);
		}

		public static int ByName(GameData x, GameData y)
		{
			return string.CompareOrdinal(x.Name, y.Name);
		}

		/// <summary>
		/// Oldest first.
		/// </summary>
		public static int SortByWriteTime(Screenshot x, Screenshot y)
		{
			return x.LastWriteTime.CompareTo(y.LastWriteTime);
		}

		/// <summary>
		/// Runs of digits compare as numbers, so "m2" comes before "m10".
		/// </summary>
		public static int Alphanumeric(string x, string y)
		{
			MatchCollection a = Numbers.Matches(x);
			MatchCollection b = Numbers.Matches(y);

			for (int i = 0; i < a.Count && i < b.Count; i++)
			{
				long m, n;
				int result = long.TryParse(a[i].Value, out m) && long.TryParse(b[i].Value, out n)
					? m.CompareTo(n)
					: string.CompareOrdinal(a[i].Value, b[i].Value);

				if (result != 0)
				{
					return result;
				}
			}

			return a.Count.CompareTo(b.Count);
		}
	}
}
