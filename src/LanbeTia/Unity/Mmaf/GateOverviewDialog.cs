/*
 * Shows the state of a gate that blocks progress. Awake maps each GateType to the icon panel child
 * named after it and caches buttons and texts. Initialise shows the panel for the gate's
 * requirement type, with its progress and skip cost, and picks buttons by whether the requirement
 * is met. Discipline gates also get belt sprites. Skipping is only reported through the SkipGate
 * event; what a skip does is left to subscribers.
 */
using System;
using System.Collections.Generic;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class GateOverviewDialog : Dialog
	{
		[SerializeField]
		private BeltSprites m_GradientImages;

		[SerializeField]
		private BeltSprites m_BeltImages;

		private Dictionary<GateType, RectTransform> m_TypeRoots;

		private RectButton m_BtnCancel;

		private RectButton m_BtnSkip;

		private Image m_ImgBelt;

		private Image m_ImgBg;

		private Text m_TxtProgress;

		private Text m_TxtSummary;

		private Text m_TxtCost;

		public event Action SkipGate = new Action(() => {
		});

		public GateOverviewDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_TypeRoots = new Dictionary<GateType, RectTransform>();
			List<RectTransform> list = this.m_Transform.FindComponents<RectTransform>("Panel/Icon");
			List<GateType> values = Utilities.GetValues<GateType>();
			for (int i = 0; i < values.Count; i++)
			{
				// Only enum values that have a child under Panel/Icon whose name equals the
				// value's text get an entry; other types are left out of the map.
				RectTransform item = list.Find((RectTransform r) => r.name == values[i].ToString());
				if (item != null)
				{
					this.m_TypeRoots.Add(values[i], item);
				}
			}
			RectTransform rectTransform = this.m_Transform.FindRect("Buttons");
			this.m_BtnPrimary = rectTransform.FindComponent<RectButton>("BtnContinue");
			this.m_BtnCancel = rectTransform.FindComponent<RectButton>("BtnCancel");
			this.m_BtnSkip = rectTransform.FindComponent<RectButton>("BtnSkip");
			this.m_TxtProgress = this.m_Transform.FindComponent<Text>("Panel/TxtProgress");
			this.m_TxtSummary = this.m_Transform.FindComponent<Text>("Panel/Summary/Txt");
			this.m_TxtCost = this.m_BtnSkip.transform.FindComponent<Text>("TxtCost");
			this.m_ImgBg = this.m_Transform.FindComponent<Image>("Panel/ImgBg");
			// Requires a Discipline entry in m_TypeRoots; the indexer throws KeyNotFoundException
			// if no such child was found.
			this.m_ImgBelt = this.m_TypeRoots[GateType.Discipline].FindComponent<Image>("ImgBg");
		}

		public void Initialise(GateNode gate)
		{
			GateNodeRequirement requirement = gate.Requirement;
			// Status comes from Update, and its Success decides which buttons are shown.
			RequirementStatus requirementStatus = requirement.Update(null);
			GateType type = requirement.Type;
			foreach (KeyValuePair<GateType, RectTransform> typeRoot in this.m_TypeRoots)
			{
				// Only the root matching the requirement type stays active; a type with no entry
				// leaves every root hidden.
				typeRoot.Value.SetActive<RectTransform>(typeRoot.Key == type);
			}
			this.m_TxtProgress.LocaliseText("dialog-gate-progress", new object[] { requirementStatus.Count, requirement.Max });
			// N0 groups thousands without decimals; 1500 becomes 1,500 under an English culture.
			this.m_TxtCost.text = gate.Cost.Price.ToString("N0");
			this.m_TxtSummary.text = requirement.Summary;
			// A met requirement shows only Continue; an unmet one shows Cancel and Skip, whose
			// cost text was set above.
			this.m_BtnPrimary.SetActive(requirementStatus.Success);
			this.m_BtnCancel.SetActive(!requirementStatus.Success);
			this.m_BtnSkip.SetActive(!requirementStatus.Success);
			if (type == GateType.Discipline)
			{
				DisciplineBelt belt = requirement.Belt;
				this.m_ImgBg.sprite = this.m_GradientImages.GetImage(belt);
				this.m_ImgBelt.sprite = this.m_BeltImages.GetImage(belt);
			}
		}

		public void OnBtnSkip(Interaction eventData)
		{
			// SkipGate starts with an empty handler, so it has a target even with no subscribers.
			this.SkipGate.AttemptInvoke();
		}
	}
}
