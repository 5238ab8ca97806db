/*
 * Previews one training session in a HUD panel: a title block with icon, heading and subtitle, and
 * a grid of objective rows drawn from an object pool. Awake looks up the child objects once, and
 * Initialise must run before anything is shown, since it builds the row list and picks the grid.
 * Each AddObjective call takes the next pooled object and puts it in the grid slot that matches
 * how many rows already exist, so the order of calls in Initialise is the order on screen.
 * Sparring sessions and other sessions get different rows, and PopulateTitleIcon picks the icon by
 * session kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class SessionOverviewPanel : HudPanel
    {
        [SerializeField]
        private DisciplineSprites m_DisciplineIcons;
        [SerializeField]
        private CategorySprites m_SparringIcons;
        [SerializeField]
        private MinigameSprites m_MinigameIcons;
        [SerializeField]
        private BeltSprites m_Belts;
        [SerializeField]
        private Color m_IconColour;
        /// <summary>
        /// Rows added by the current Initialise call; its Count is the index of the next free grid
        /// slot.
        /// </summary>
        private List<SessionObjectiveItem> m_Objectives;
        private RectTransform m_RectContent;
        private ObjectLayoutGrid m_LayoutGrid;
        private ObjectLayout m_Layout;
        private ObjectPool m_Pool;
        private Image m_ImgTitleIcon;
        private Text m_TxtSubtitle;
        private Text m_TxtTitle;

        protected override void Awake()
        {
            base.Awake();
            var rectObjectives = m_Transform.FindRect("Objectives");
            m_RectContent = rectObjectives.FindRect("Content");
            m_Layout = m_RectContent.GetComponent<ObjectLayout>();
            m_Pool = rectObjectives.FindComponent<ObjectPool>("Pool");
            var rectTitle = m_Transform.FindRect("Title");
            m_ImgTitleIcon = rectTitle.FindComponent<Image>("ImgIcon");
            m_TxtSubtitle = rectTitle.FindComponent<Text>("TxtSubtitle");
            m_TxtTitle = rectTitle.FindComponent<Text>("TxtTitle");
        }

        public virtual void Initialise(TrainingSession session)
        {
            m_Objectives = new List<SessionObjectiveItem>();
            // The grid is sized for the pool's capacity, not for the rows about to be added, so
            // every row must have a slot in Positions. Example: a non-gatekeeper sparring session
            // with three objectives adds Health, Stamina, three objectives and Turns in slots 0 to
            // 5, while a gatekeeper adds Health, Turns and Reward in slots 0 to 2.
            m_LayoutGrid = m_Layout.GetLayout(m_Pool.Count);
            var sparringSession = session as SparringSession;
            if (sparringSession != null)
            {
                AddObjective().Initialise(session, SessionOverviewType.Health);
                if (!session.IsGatekeeper)
                {
                    AddObjective().Initialise(session, SessionOverviewType.Stamina);
                    AddSessionObjectives(session.Objectives);
                }

                AddObjective().Initialise(session, SessionOverviewType.Turns);
                if (session.IsGatekeeper)
                {
                    AddObjective().Initialise(session, SessionOverviewType.Reward);
                }

                // Sparring sessions title the panel with the coach's name, and other sessions
                // clear the title.
                m_TxtTitle.text = sparringSession.Coach.Name;
            }
            else
            {
                m_TxtTitle.text = string.Empty;
                AddObjective().Initialise(session, SessionOverviewType.Info);
                AddSessionObjectives(session.Objectives);
                AddObjective().Initialise(session, SessionOverviewType.Time);
            }
            m_TxtSubtitle.text = session.Name;
            PopulateTitleIcon(session);
        }

        private void AddSessionObjectives(List<TrainingObjective> objectives)
        {
            for (int i = 0; i < objectives.Count; i++)
            {
                // Each objective gets its index within the session's own list, counted from zero,
                // which is separate from its grid slot.
                AddObjective().Initialise(objectives[i], i);
            }
        }

        private SessionObjectiveItem AddObjective()
        {
            var gameObject = m_Pool.GetNext(null);
            gameObject.SetActive(true);
            var rect = gameObject.GetRect();
            int index = m_Objectives.Count;
            var position = m_LayoutGrid.Positions[index];
            // Passing false keeps local values, so the anchored position and size set below are
            // relative to the content rect.
            rect.SetParent(m_RectContent, false);
            rect.anchoredPosition = position.position;
            rect.sizeDelta = position.size;
            var typed = gameObject.GetComponent<SessionObjectiveItem>();
            m_Objectives.Add(typed);
            return typed;
        }

        private void PopulateTitleIcon(TrainingSession session)
        {
            var belt = session.Rank.Belt;
            var sparringSession = session as SparringSession;
            var minigameSession = session as MinigameSession;
            // Sessions that are neither sparring nor minigame leave whatever icon was there
            // before.
            if (sparringSession != null)
            {
                if (sparringSession.IsGatekeeper)
                {
                    // Gatekeepers show the belt after the rank's own belt, reached by stepping the
                    // belt value up by one.
                    ++belt;
                    m_ImgTitleIcon.sprite = m_Belts.GetImage(belt);
                }
                else if (sparringSession.Type == SparringType.Discipline)
                {
                    var discipline = session.Discipline.Type;
                    m_ImgTitleIcon.sprite = m_DisciplineIcons.GetImage(discipline);
                }
                else
                {
                    m_ImgTitleIcon.sprite = m_SparringIcons.GetImage(sparringSession.Type);
                }
            }
            else if (minigameSession != null)
            {
                m_ImgTitleIcon.sprite = m_MinigameIcons.GetImage(minigameSession.Type);
            }
        }
    }

}
