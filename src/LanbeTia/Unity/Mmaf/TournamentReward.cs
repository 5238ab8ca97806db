using System.Collections.Generic;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// One prize tier that applies to a range of finishing places.
	/// </summary>
	public class TournamentReward : IDeserialisable
	{
		/// <summary>
		/// Returns a clone, so callers cannot change the stored prizes.
		/// </summary>
		public List<Prize> Prizes { get { return m_Prizes.Clone(); } }
		private List<Prize> m_Prizes;
		private int m_Min;
		private int m_Max;

		/// <summary>
		/// Both ends are inclusive: with min 2 and max 5, places 2 through 5 match.
		/// </summary>
		public bool InRange(int value)
		{
			// If it falls within the range,
			if (value >= m_Min && value <= m_Max) { return true; }

			// Otherwise, report as false
			return false;
		}

		public void Deserialise(JsonObject json)
		{
			// Get reward prizes
			JsonObject prizes = json["list"];
			m_Prizes = prizes.ToList<Prize>();

			// Get min
			m_Min = json["min"].Int;

			// Get max
			m_Max = json["max"].Int;
		}
	}
}
