/*
 * Explains why a gatekeeper fight is locked. Initialise fills a stars panel from the sparring
 * session's rank and a level panel from the level data passed in. Each condition already met is
 * marked with its complete image. It then opens a coach narrative chosen by which locks still
 * apply. Closing that narrative also closes this dialog.
 */
using System;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class GatekeeperDialog : Dialog
	{
		[SerializeField]
		private BeltSprites m_GradientImages;

		private Image m_ImgCompleteRight;

		private Image m_ImgCompleteLeft;

		private Image m_ImgStarsBg;

		private Text m_TxtProgressStars;

		private Text m_TxtSummaryStars;

		private Text m_TxtSummaryLevel;

		public GatekeeperDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_BtnPrimary = this.m_Transform.FindComponent<RectButton>("Right/BtnFight");
			this.m_ImgCompleteRight = this.m_Transform.FindComponent<Image>("Right/Panel/ImgComplete");
			this.m_ImgCompleteLeft = this.m_Transform.FindComponent<Image>("Left/Panel/ImgComplete");
			this.m_ImgStarsBg = this.m_Transform.FindComponent<Image>("Left/Panel/ImgBg");
			this.m_TxtProgressStars = this.m_Transform.FindComponent<Text>("Left/Panel/TxtProgress");
			this.m_TxtSummaryStars = this.m_Transform.FindComponent<Text>("Left/Panel/TxtSummary");
			this.m_TxtSummaryLevel = this.m_Transform.FindComponent<Text>("Right/Panel/TxtSummary");
		}

		public void Initialise(SparringSession session, int levelRequired, bool lockedByLevel)
		{
			TrainingRank rank = session.Rank;
			string starsRequired = rank.StarsRequired.ToString("N0");
			string starsAchieved = rank.GetStarsAchieved().ToString("N0");
			this.m_TxtProgressStars.LocaliseText("dialog-gate-progress", new object[] { starsAchieved, starsRequired });
			this.m_TxtSummaryStars.LocaliseText("dialog-locked-gatekeeper-stars", new object[] { starsRequired });
			this.m_TxtSummaryLevel.LocaliseText("dialog-locked-gatekeeper-level", new object[] { levelRequired.ToString("N0") });
			DisciplineBelt belt = rank.Belt;
			this.m_ImgStarsBg.sprite = this.m_GradientImages.GetImage(belt);
			bool lockedByStars = rank.IsGatekeeperLockedByStars();
			// A complete image appears for each lock that is lifted, the left one for stars and
			// the right one for level.
			this.m_ImgCompleteLeft.SetActive<Image>(!lockedByStars);
			this.m_ImgCompleteRight.SetActive<Image>(!lockedByLevel);
			NarrativeDialog narrative = CanvasSingleton<Dialogger>.Instance.Narrative();
			// The three flags are mutually exclusive and cover level only, stars only and both.
			bool lockedByLevelOnly = (!lockedByLevel ? false : !lockedByStars);
			bool lockedByStarsOnly = (lockedByLevel ? false : lockedByStars);
			bool lockedByBoth = (!lockedByLevel ? false : lockedByStars);
			// If neither lock is set, no suffix is added and the bare prefix is passed on.
			string narrativeKey = "locked-gatekeeper-narrative-";
			if (lockedByBoth)
			{
				narrativeKey = string.Concat(narrativeKey, "both");
			}
			else if (lockedByStarsOnly)
			{
				narrativeKey = string.Concat(narrativeKey, "stars");
			}
			else if (lockedByLevelOnly)
			{
				narrativeKey = string.Concat(narrativeKey, "level");
			}
			narrative.InitialiseCoach(narrativeKey, null, false);
			// Subscribes Close, so dismissing the narrative also closes this dialog.
			narrative.Closing += new Action(this.Close);
		}
	}
}
