using System.Collections.Generic;

namespace LanbeTia.Unity.Cards
{
	public static class CardExtensions
	{
		/// <summary>
		/// Moves the top count cards, one at a time, to the bottom of the pile, as if they had
		/// been drawn and played. This changes the passed list in place and returns that same
		/// list; an empty pile stays as it is.
		/// </summary>
		public static List<T> AddHandToBottom<T>(this List<T> cards, int count)
		{
			for (var i = 0; i < count && cards.Count > 0; i++)
			{
				var card = cards[0];
				cards.RemoveAt(0);
				cards.Add(card);
			}

			return cards;
		}
	}
}
