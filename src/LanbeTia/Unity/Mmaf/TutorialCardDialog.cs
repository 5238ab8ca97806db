/*
 * Steps through three tutorial cards: stamina, target and value. m_OnSkip always names the next
 * step. Each Show step plays an animation whose end runs the matching Complete step, which sets
 * the next text, points m_OnSkip at the next Show and snaps the animation. The primary button runs
 * m_OnSkip early, and once it is null it stops the last effect and closes.
 */
using System;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TutorialCardDialog : Dialog
	{
		private Action m_OnSkip = delegate()
		                          {
		                          	// Default no-op	
		                          };
		
		protected override void Awake()
		{
			base.Awake();

			m_TxtBody = m_RectRoot.FindComponent<Text>("TextBox/Box/Txt");
		}

		public override void Begin()
		{
			base.Begin();

			ShowStamina();
		}

		private void ShowStamina()
		{
			PrefabSingleton<TutorialManager>.Instance.PlayFx("tfx1");
			
			m_TxtBody.LocaliseText("tutorial-card-stamina");

			m_OnSkip = OnStaminaComplete;
			// m_OnSkip is read at call time, so the end callback is OnStaminaComplete even after
			// m_OnSkip is reassigned.
			m_Animation.Play("ShowStamina", m_OnSkip);
		}

		private void OnStaminaComplete()
		{
			m_OnSkip = ShowTarget;
			m_Animation.SnapToEnd();
		}

		private void ShowTarget()
		{
			PrefabSingleton<TutorialManager>.Instance.StopFx(TutorialFxType.BigStamina);
			PrefabSingleton<TutorialManager>.Instance.PlayFx("tfx2");

			m_OnSkip = OnTargetComplete;
			m_Animation.Play("ShowTarget", m_OnSkip);
		}

		private void OnTargetComplete()
		{
			m_TxtBody.LocaliseText("tutorial-card-target");
			
			m_OnSkip = ShowValue;
			m_Animation.SnapToEnd();
		}

		private void ShowValue()
		{
			PrefabSingleton<TutorialManager>.Instance.StopFx(TutorialFxType.BigTarget);
			PrefabSingleton<TutorialManager>.Instance.PlayFx("tfx3");

			m_OnSkip = OnValueComplete;
			m_Animation.Play("ShowValue", m_OnSkip);
		}

		private void OnValueComplete()
		{
			m_TxtBody.LocaliseText("tutorial-card-value");
			
			// null marks the final card, and only then does the primary button close the dialog.
			m_OnSkip = null;
			m_Animation.SnapToEnd();
		}

		public override void OnBtnPrimary(Interaction eventData)
		{
			if(m_OnSkip == null)
			{
				PrefabSingleton<TutorialManager>.Instance.StopFx(TutorialFxType.BigValue);
				
				OnBtnClose(eventData);
			}
			else
			{
				// A press during an animation runs its Complete step, and a press after that runs
				// the next Show step.
				m_OnSkip();
			}
		}
	}
}
