/*
 * Shows one accolade as an icon and a summary line, picking the background sprite from the
 * accolade's type and dimming both icon and text when the accolade has not been earned. Awake must
 * run before Initialise, because Initialise uses the image and text it finds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class LeaderboardAccoladeItem : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        LeaderboardAccoladeSprites m_AccoladeIcons;

        Image m_ImgBg;
        Text m_Txt;
        #endregion

        #region Monobehaviours

        void Awake()
        {
            m_ImgBg = transform.FindComponent<Image>("ImgBg");
            m_Txt = transform.FindComponent<Text>("Txt");
        }
        #endregion

        #region Public Methods

        public void Initialise(LeaderboardAccolade accolade)
        {
            m_ImgBg.sprite = m_AccoladeIcons.GetImage(accolade.Type);
            m_Txt.text = accolade.GetSummary();

            // Scaling white by 0.5 also halves alpha, so alpha is forced back to 1. An unearned
            // accolade ends up as opaque grey (0.5, 0.5, 0.5, 1) rather than half-transparent.
            Color color = Color.white * (accolade.Earned ? 1f : .5f);
            color.a = 1;

            m_ImgBg.color = color;
            m_Txt.color = color;
        }
        #endregion
    }
}
