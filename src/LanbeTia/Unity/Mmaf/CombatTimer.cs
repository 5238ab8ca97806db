/*
 * Shows the combat round and turn display. Awake caches the button, turn bar and two labels under
 * the child "Button", and Refresh, which needs Awake to have run, fills them from CombatInfo's
 * current match. In limited matches the bar is resized and an effect loops near the turn limit;
 * the last three methods pass pause state to the button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatTimer : MonoBehaviour
	{
		private const float RoundTime = 300f;

		[SerializeField] private UiEffect m_FxTurns;

		private RectTransform m_Transform;
		private RectButton m_Button;
		private ProgressBar m_TurnBar;
		private float m_BarWidth;
		private Text m_TxtRound;
		private Text m_TxtTurns;


		private void Awake()
		{
			m_Transform = transform.FindRect("Button");
			m_Button = m_Transform.GetComponent<RectButton>();
			m_TurnBar = m_Transform.FindComponent<ProgressBar>("TurnBar");

			Image barImg = m_TurnBar.Fill.GetComponentInChildren<Image>();
			m_BarWidth = barImg.sprite.rect.width;

			m_TxtRound = m_Transform.FindComponent<Text>("TxtRounds");
			m_TxtTurns = m_Transform.FindComponent<Text>("TxtTurns");
		}

		public void Refresh()
		{
			Match match = CombatInfo.Instance.Match;
			MatchInfo matchInfo = CombatInfo.Instance.Info;

			if(matchInfo.IsInfiniteTurns == false)
			{
				int total = matchInfo.TurnCount;
				int turn = match.TurnCount;

				m_TurnBar.SetMax(total);
				m_TurnBar.IncreaseTo(turn);

				// Set turn bar width.
				float barContentWidth = total * m_BarWidth;
				RectTransform barRect = m_TurnBar.GetRect();
				barRect.SetScale(96f / barContentWidth);
				barRect.SetWidth(barContentWidth);

				m_TxtTurns.LocaliseText("combat-turns", turn, total);

				// Share of turns used as a percentage, rounded up: turn 3 of 4 gives 75, which
				// loops the effect, and turn 1 of 2 gives 50, which stops it.
				float value = ((float)turn / (float)total);
				int tens = Mathf.CeilToInt(value * 100);

				if (tens >= 70)
					m_FxTurns.Loop();
				else
					m_FxTurns.Stop();
			}
			else
				m_TxtTurns.LocaliseText("combat-turns-infinite");

			m_TurnBar.SetActive(matchInfo.IsInfiniteTurns == false);
			m_TxtRound.LocaliseText("combat-round", match.Rounds.Count);
		}
		public bool IsInteractable() { return m_Button.Interactable; }
		public void ToggleBtnPause(bool state) { m_Button.ToggleInteractable(state); }
		public void TogglePause(bool state) { m_Button.SetActive(state); }
	}
}
