/*
 * Maps a WinType to an inspector-assigned sprite.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class WinSprites
	{
		[SerializeField] private Sprite m_Submission;
		[SerializeField] private Sprite m_Knockout;
		[SerializeField] private Sprite m_Tko;
		[SerializeField] private Sprite m_Points;

		public Sprite GetImage(WinType type)
		{
			switch (type)
			{
				case WinType.Submission: return m_Submission;
				// TapOut reuses the submission sprite, and any type without a case below gets
				// m_Points.
				case WinType.TapOut: return m_Submission;
				case WinType.KO: return m_Knockout;
				case WinType.TKO: return m_Tko;
			}

			return m_Points;
		}
	}
}
