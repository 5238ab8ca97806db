/*
 * Maps a QuestType to an inspector-assigned sprite.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class QuestTypeSprites
	{
		[SerializeField] private Sprite m_Story;
		[SerializeField] private Sprite m_Training;
		[SerializeField] private Sprite m_Misc;
		[SerializeField] private Sprite m_Basic;

		public Sprite GetImage(QuestType type)
		{
			switch (type)
			{
				case QuestType.Career: return m_Story;
				case QuestType.Training: return m_Training;
				case QuestType.Misc: return m_Misc;
			}

			// Every type without a case falls back to m_Basic, not only a basic one, while Career
			// uses m_Story.
			return m_Basic;
		}
	}
}
