/*
 * Global input hub that owns one ButtonController for the main camera on the 3D layer and one for
 * the HUD camera on the 2D layer. Initialise must run before Update, because Update uses both
 * controllers and the RippleManager without null checks. Each frame Update handles exactly one
 * case: Escape, mouse down, mouse up or held button. On press it picks buttons from both raycasts;
 * on hold and release it forwards to both controllers. An optional Tag is passed to every raycast
 * to restrict which objects can be hit.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	public class ButtonManager : PrefabSingleton<ButtonManager>
	{
		/// <summary>
		/// Both events start with an empty handler, so raising them needs no null check.
		/// </summary>
		public event Action<RectButton> BtnPressed = (RectButton arg) => {};
		public event Action BackButton = () => {};

		public string Tag { get; private set; }

		public void Initialise()
		{
			if(CameraMan.IsAlive == false)
				CameraMan.Instance.Initialise();

			m_3d = new ButtonController(CameraMan.Instance.MainCam, RectButton.Layer3d);
			m_2d = new ButtonController(CameraMan.Instance.HudCam, RectButton.Layer2d);
			m_Ripples = GetComponent<RippleManager>();
		}

		public void SetCurrentTag(string tag)
		{
			Tag = tag;
		}

		public void ClearCurrentTag(string tag = null)
		{
			// Calling without a tag always clears it; passing a tag clears it only if it is still
			// the current one.
			if (tag == null || Tag == tag)
				Tag = null;
		}

		public void ToggleInput(bool state = true)
		{
			// Disabling the component stops Update, so no input is processed until it is enabled
			// again.
			enabled = state;
		}

		public void KillRipples()
		{
			m_Ripples.KillRipples();
		}
		
		public List<RaycastHit> RaycastAtCurrentMousePosition(bool is2d)
		{
			return GetController(is2d).RaycastAtCurrentMousePosition(Tag);
		}

		public List<RaycastHit> RaycastAtPosition(bool is2d, Vector3 pos)
		{
			return GetController(is2d).RaycastAtPosition(pos, Tag);
		}

		private void Update()
		{
			// Escape wins over mouse input in the same frame.
			if(Input.GetKeyDown(KeyCode.Escape))
				BackButton();
			else if (Input.GetMouseButtonDown(0))
				OnInputDown();
			else if (Input.GetMouseButtonUp(0))
			{
				m_Ripples.FireRipple();

				// BtnPressed is handed to the controllers as the delegate to run for each button
				// released while still under the pointer.
				m_2d.OnInputUp(Tag, BtnPressed);
				m_3d.OnInputUp(Tag, BtnPressed);
			}
			else if (Input.GetMouseButton(0))
			{
				m_2d.OnInputHold(Tag);
				m_3d.OnInputHold(Tag);
			}
		}

		private void OnInputDown()
		{
			// Buttons left from an earlier press are dropped before new ones are registered.
			ClearButtons();

			// Compile button hits from two raycasts
			List<RectButton> hitButtons = new List<RectButton>();
			List<RectButton> hits2d = m_2d.GetHitButtons(Tag);
			List<RectButton> hits3d = m_3d.GetHitButtons(Tag);
			hitButtons.AddRange(hits2d);
			hitButtons.AddRange(hits3d);

			// After sorting, index 0 is the button that is always pressed unless it is a blocker.
			if (hitButtons.Count > 1)
				hitButtons.Sort(Comparisons.BySortLayer);

			// Add the first button and any later click-through buttons, stopping at the first blocker
			for (int idx = 0; idx < hitButtons.Count; ++idx)
			{
				// A blocker ends the scan, so buttons after it are never pressed; a blocker at
				// index 0 means nothing is pressed.
				if (hitButtons[idx] is BlockerButton)
					break;

				if (hitButtons[idx].ClickThrough || idx == 0)
				{
					// Each button goes to the controller whose raycast found it, so hold and
					// release later test it against the right camera.
					if (hits2d.Contains(hitButtons[idx]))
						m_2d.AddButton(hitButtons[idx]);
					else
						m_3d.AddButton(hitButtons[idx]);

					hitButtons[idx].OnPointerDown();
				}
			}
		}

		private void ClearButtons()
		{
			if (m_2d != null)
				m_2d.ClearButtons();

			if (m_3d != null)
				m_3d.ClearButtons();
		}

		private ButtonController GetController(bool is2d)
		{
			return is2d ? m_2d : m_3d;
		}

		private RippleManager m_Ripples;
		private ButtonController m_3d;
		private ButtonController m_2d;
	}
}
