/*
 * Base panel for the versus screen that fills the fighter and profile subpanels for the player and
 * the opponent. Its buttons raise ToCombat and GoBack, and subclasses override OnGoToCombat,
 * OnGoBack, OnPlayerLoaded and ShowVitals to change that flow.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class VersusPanel : HudPanel
	{
		/// <summary>
		/// Both events start with an empty handler, so they are never null even when no subscriber
		/// is attached.
		/// </summary>
		public event Action ToCombat = () => { };
		public event Action GoBack = () => { };

		protected virtual bool ShowVitals { get { return true; } }
		
		protected VersusFighterPanel m_FighterPanel;
		protected VersusProfilePanel m_ProfilePanel;
		
		protected RectButton m_BtnContinue;
		protected RectButton m_BtnBack;

		private Task m_FightersLoadedTask;
		
		
		protected override void Awake()
		{
			base.Awake();

			m_FighterPanel = GetComponentInChildren<VersusFighterPanel>();
			m_ProfilePanel = GetComponentInChildren<VersusProfilePanel>();

			m_BtnContinue = m_Transform.FindComponent<RectButton>("BtnContinue");
			m_BtnBack = m_Transform.FindComponent<RectButton>("BtnBack");
		}

		protected virtual void Start()
		{
		}


		public void InitialisePlayer(Action callback)
		{
			// The player always comes from GameState.Fighter. callback is invoked directly, so it
			// must not be null.
			SetPlayer(GameState.Fighter, delegate
				{
					OnPlayerLoaded();
					callback.Invoke();
				});
		}

		protected virtual void OnPlayerLoaded() { }

		protected void SetPlayer(FighterProfile profile, Action callback)
		{
			m_FighterPanel.InitialisePlayer(profile, callback);
			// The profile panel gets no callback; only the fighter panel's loading completes the
			// callback.
			m_ProfilePanel.InitialisePlayer(profile, ShowVitals);
		}

		protected void SetOpponent(FighterProfile profile, Action callback)
		{
			m_FighterPanel.InitialiseOpponent(profile, callback);
			m_ProfilePanel.InitialiseOpponent(profile, ShowVitals);
		}


		protected virtual void OnGoToCombat()
		{
			// Coroutines on this panel are stopped before combat is requested, so running
			// animations or loads do not continue across the change.
			StopAllCoroutines();
			ToCombat.AttemptInvoke();
		}

		protected virtual void OnGoBack()
		{
			GoBack.AttemptInvoke();
		}


		public void OnBtnContinue(Interaction eventData)
		{
			OnGoToCombat();
		}

		public void OnBtnBack(Interaction eventData)
		{
			OnGoBack();
		}
	}
}
