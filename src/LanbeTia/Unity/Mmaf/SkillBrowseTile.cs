/*
 * Browse-panel tile that shows how many more copies of a skill may still go into the deck, and
 * shows a StackEmpty layout when none remain on an unlocked tile.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class SkillBrowseTile : SkillDeckTile
	{
		// Locked layout
		private RectTransform m_StackEmpty;
		private Image m_ImgStackEmpty;

		#region Monobehaviour

		protected override void Awaken()
		{
			base.Awaken();

			m_StackEmpty = m_Transform.FindRect("StackEmpty");
			m_ImgStackEmpty = m_StackEmpty.FindComponent<Image>("ImgBg");
		}

		#endregion

		protected override void PopulateWith(Skill data)
		{
			base.PopulateWith(data);

			m_ImgStackEmpty.sprite = m_OverlaySprites.WrapIndex(data.Level);
		}

		#region Deck

		/// <summary>
		/// Remaining copies are the level's maximum minus the base count: a maximum of 3 with a
		/// base count of 1 gives 2.
		/// </summary>
		protected override int GetStackCount(Skill skill)
		{
			int max = Deck.GetMaxCards(skill.Level);
			return max - base.GetStackCount(skill);
		}

		protected override void UpdateStacks(int count, bool isLocked)
		{
			base.UpdateStacks(count, isLocked);

			// Toggle if empty
			m_IsEmpty = count == 0 && !isLocked;
			// m_IsEmpty is true only for a zero count on an unlocked tile, so a locked tile never
			// shows the empty layout.
			m_StackEmpty.SetActive(m_IsEmpty);
		}

		#endregion

		public override void ToggleHighlighted(bool state)
		{
			base.ToggleHighlighted(state);

			if (state)
				PlayFx(DeckCardFx.CardNew);
			else
				StopFx(DeckCardFx.CardNew);
		}
	}
}
