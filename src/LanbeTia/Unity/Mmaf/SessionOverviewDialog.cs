/*
 * Previews a training session before it is started or bought. Awake finds the primary button on
 * the parent, the objective items, the session tile, the background image and the cost text.
 * Initialise fills these from a TrainingSession, shows the tile as a non-interactive preview and
 * reuses its belt sprite as the background.
 */
using System.Collections.Generic;
using UnityEngine;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

namespace LanbeTia.Unity.Mmaf
{
    public class SessionOverviewDialog : Dialog
    {
        List<TrainingObjectiveItem> m_Objectives;
        TrainingSessionTile m_SessionTile;

        Image m_ImgBg;
        Text m_TxtCost;

        protected override void Awake()
        {
            base.Awake();

            // Assigned before m_TxtCost, which is searched for inside this button.
            m_BtnPrimary = m_Transform.parent.FindComponent<RectButton>("BtnPrimary");

            m_Objectives = m_Transform.FindComponents<TrainingObjectiveItem>("Objectives");
            m_SessionTile = GetComponentInChildren<TrainingSessionTile>();

            m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
            m_TxtCost = m_BtnPrimary.transform.FindComponent<Text>("TxtCost");
        }

        public void Initialise(TrainingSession session)
        {
            m_SessionTile.Initialise(session);
            m_SessionTile.ToggleInteractable(false);
            m_SessionTile.ToggleArrow(false);
            m_SessionTile.ToggleStars(false);

            // Needs at least as many cached objective items as objectives; the 1-based position is
            // passed as that item's star count.
            for (int i = 0; i < session.Objectives.Count; i++)
            {
                m_Objectives[i].Initialise(session.Objectives[i], i + 1);
            }

            m_ImgBg.sprite = m_SessionTile.BeltSprite;
            m_TxtCost.text = session.Cost.Price.ToString("N0");
            LocaliseText(m_TxtSubtitle, "subtitle", session.Rank.Name);
            LocaliseText(m_TxtTitle, "title", session.Discipline.Name);
        }

        public override void OnBtnPrimary(Interaction eventData)
        {
            base.OnBtnPrimary(eventData);
            // Re-enables the pressed button after the base handling.
            eventData.Button.ToggleInteractable(true);
        }

        void LocaliseText(Text text, string suffix, params object[] args)
        {
            // For example, the suffix title gives the key dialog-session-overview-title, and the
            // result is then upper-cased.
            var key = "dialog-session-overview-" + suffix;
            text.LocaliseText(key, args);
            text.ToUpper();
        }
    }
}
