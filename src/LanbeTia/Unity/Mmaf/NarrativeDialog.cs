/*
 * Shows a fighter portrait, a title with the fighter's name, and body text. It is used either for
 * a narrative (opponent and summary, shown Backward) or for the current team's head coach with a
 * text key (shown Forward, with an optional overlay). Both paths go through the protected
 * Initialise, which starts the portrait load with the caller's callback and then sets the title.
 * Transition records the direction in m_Direction after the base transition call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class NarrativeDialog : Dialog
    {
        protected Image m_ImgOverlay;

        RectTransform m_RectTitle;
        Image         m_ImgFighter;

        public override bool AutoPlay
        {
            get { return false; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_RectTitle   = m_Transform.FindRect("Title");
            m_TxtTitle    = m_RectTitle.FindComponent<Text>("TxtTitle");
            m_TxtBody     = m_Transform.FindComponent<Text>("Body/Txt");
            m_ImgFighter  = m_Transform.FindComponent<Image>("ImgFighter");
            m_ImgOverlay  = m_RectRoot.FindComponent<Image>("ImgBg");
            var btnClose = m_RectRoot.FindComponent<RectButton>("BtnClose");
            // The close button's tap End is routed to OnBtnClose here.
            btnClose.OnTap.End.AddListener(OnBtnClose);
        }

        public void Initialise(Narrative narrative, Action callback)
        {
            Initialise(narrative.Opponent, callback);
            // The narrative summary goes in through ForceText, while InitialiseCoach passes a key
            // to SetText.
            ForceText(narrative.Summary);
            Show(TransitionDirection.Backward);
        }

        public void InitialiseCoach(string key, Action callback, bool overlay = true)
        {
            Initialise(GameState.Fighter.Team.CurrentTeam.HeadCoach, callback);
            SetText(key);
            Show(TransitionDirection.Forward);
            m_ImgOverlay.SetActive(overlay);
        }

        protected void Initialise(FighterInfo fighter, Action callback)
        {
            LoadFighterImage(fighter, callback);
            UpdateTitleText(fighter.Name);
        }

        protected void UpdateTitleText(string text)
        {
            // Without a title text the title step is skipped. Otherwise the title rect is
            // stretched to the new text's width.
            if(m_TxtTitle != null)
            {
                ForceTitle(text, false);

                m_RectTitle.StretchToFitWidth(m_TxtTitle);
            }
        }

        protected void LoadFighterImage(FighterInfo fighter, Action callback)
        {
            // With no portrait image the callback is invoked at once, so a caller waiting on it
            // still continues.
            if(m_ImgFighter != null)
            {
                m_ImgFighter.LoadAndApplyIcon(fighter.SpriteId, fighter.LoadImage, callback);
            }
            else
            {
                callback.AttemptInvoke();
            }
        }

        public override void Transition(TransitionType type, TransitionDirection direction, Action callback = null)
        {
            base.Transition(type, direction, callback);

            // m_Direction is set only after base.Transition returns, so during the base call it
            // still holds the previous direction.
            m_Direction = direction;
        }
    }
}
