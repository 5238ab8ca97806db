using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Discipline icons for each skill level, one list per discipline indexed by level.
	/// </summary>
	[Serializable]
	public class DisciplineLevelSprites
	{
		[SerializeField] private LevelSprites m_None;
		[SerializeField] private LevelSprites m_Basic;
		[SerializeField] private LevelSprites m_Boxing;
		[SerializeField] private LevelSprites m_Kickboxing;
		[SerializeField] private LevelSprites m_MuayThai;
		[SerializeField] private LevelSprites m_Wrestling;
		[SerializeField] private LevelSprites m_JuJitsu;

		/// <summary>
		/// As with DisciplineSprites, disciplines without a case return null.
		/// </summary>
		public Sprite GetImage(Discipline discipline, int level)
		{
			switch (discipline)
			{
				case Discipline.None: return m_None.GetImage(level);
				case Discipline.Basic: return m_Basic.GetImage(level);
				case Discipline.Boxing: return m_Boxing.GetImage(level);
				case Discipline.Kickboxing: return m_Kickboxing.GetImage(level);
				case Discipline.MuayThai: return m_MuayThai.GetImage(level);
				case Discipline.Wrestling: return m_Wrestling.GetImage(level);
				case Discipline.JuJitsu: return m_JuJitsu.GetImage(level);
			}

			return null;
		}

		#region Nested Types
		[Serializable]
		private class LevelSprites
		{
			[SerializeField] private List<Sprite> m_Levels;

			/// <summary>
			/// A level past the end of the list returns null.
			/// </summary>
			public Sprite GetImage(int level)
			{
				return level >= 0 && level < m_Levels.Count ? m_Levels[level] : null;
			}
		}
		#endregion
	}
}
