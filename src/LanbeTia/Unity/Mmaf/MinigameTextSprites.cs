/*
 * Holds inspector-assigned sprite lists for each minigame and each outcome. GetImages picks the
 * minigame's MinigameSuccessSprites, which then picks the Perfect, Success or Fail list and
 * returns the result of Clone on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class MinigameTextSprites
	{
		[SerializeField] private MinigameSuccessSprites m_MatchColours;
		[SerializeField] private MinigameSuccessSprites m_TapToFill;
		[SerializeField] private MinigameSuccessSprites m_DotToDot;
		[SerializeField] private MinigameSuccessSprites m_SwingBar;
		[SerializeField] private MinigameSuccessSprites m_GolfBar;

		public List<Sprite> GetImages(MinigameType minigame, MinigameSuccess success)
		{
			switch (minigame)
			{
				case MinigameType.MatchColours: return m_MatchColours.GetImages(success);
				case MinigameType.TapToFill: return m_TapToFill.GetImages(success);
				case MinigameType.DotToDot: return m_DotToDot.GetImages(success);
				case MinigameType.SwingBar: return m_SwingBar.GetImages(success);
				case MinigameType.GolfBar: return m_GolfBar.GetImages(success);
			}

			// An unmatched minigame returns null, whereas an unmatched outcome in the nested class
			// returns an empty list.
			return null;
		}

		#region Nested Types
		[Serializable]
		private class MinigameSuccessSprites
		{
			[SerializeField] private List<Sprite> m_Perfect;
			[SerializeField] private List<Sprite> m_Success;
			[SerializeField] private List<Sprite> m_Fail;

			/// <summary>
			/// Returns the list's Clone result rather than the serialized field itself, and an
			/// outcome without a case gets a new empty list.
			/// </summary>
			public List<Sprite> GetImages(MinigameSuccess success)
			{
				switch (success)
				{
					case MinigameSuccess.Perfect: return m_Perfect.Clone();
					case MinigameSuccess.Success: return m_Success.Clone();
					case MinigameSuccess.Fail: return m_Fail.Clone();
				}

				return new List<Sprite>();
			}
		}
		#endregion
	}
}
