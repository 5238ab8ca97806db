/*
 * Shows one tournament prize tier. The reward's currency type picks both a large and a small icon,
 * the reward summary fills the value text, and the title can be given a localised key built from
 * the place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TournamentRewardItem : MonoBehaviour
	{
		[SerializeField] private CurrencyListSprites m_LargeCurrencyIcons;
		[SerializeField] private CurrencySprites m_CurrencyIcons;
		private Image m_ImgIconLarge;
		private Image m_ImgIconSmall;
        private TextStretcher m_TxtValue;
		private Text m_TxtTitle;

		private void Awake()
		{
			m_ImgIconLarge = transform.FindComponent<Image>("ImgIcon");
			m_ImgIconSmall = transform.FindComponent<Image>("Value/ImgIcon");
			m_TxtValue = transform.FindComponent<TextStretcher>("Value");
			m_TxtTitle = transform.FindComponent<Text>("TxtTitle");
		}

        public void Initialise(Reward reward, int index, bool setText = true)
        {
            m_ImgIconLarge.sprite = m_LargeCurrencyIcons.GetImage(reward.GetCurrencyType());
            m_ImgIconSmall.sprite = m_CurrencyIcons.GetImage(reward.GetCurrencyType());

            // Index 1 gives the key "rankings-tournament-prize-1"; with setText false the existing
            // title is left as it is.
            if (setText) { m_TxtTitle.LocaliseText("rankings-tournament-prize-" + index); }
            m_TxtValue.SetText(reward.Summary);
        }
    }
}
