/*
 * Routes pointer input from one camera to the RectButtons under the pointer. RaycastAtPosition
 * casts a ray through a screen point against the layer mask and can keep only hits with a given
 * tag. GetHitButtons turns those hits into buttons at press time, and the owner registers pressed
 * buttons with AddButton. Later hold and release calls re-raycast and tell each registered button
 * whether the pointer is still on its hit box. OnInputUp empties the list, so registration must be
 * redone on each press.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class ButtonController
	{
		public ButtonController(Camera camera, params int[] layers)
		{
			// The layer numbers are merged into one mask by Utilities.CreateLayerMask, so only
			// colliders on those layers can be hit.
			m_LayerMask = Utilities.CreateLayerMask(layers);
			m_Buttons = new List<RectButton>(5);

			// Ray length is the camera's depth range, e.g. near 0.3 and far 1000 give 999.7.
			m_Distance = camera.farClipPlane - camera.nearClipPlane;
			m_Camera = camera;
		}

		public void ClearButtons()
		{
			m_Buttons.Clear();
		}

		public void AddButton(RectButton button)
		{
			m_Buttons.Add(button);
		}

		public List<RaycastHit> RaycastAtCurrentMousePosition(string tag)
		{
			return RaycastAtPosition(Input.mousePosition, tag);
		}

		public List<RaycastHit> RaycastAtPosition(Vector3 pos, string tag)
		{
			Ray ray = m_Camera.ScreenPointToRay(pos);
			List<RaycastHit> hits = ray.RaycastAll(m_Distance, m_LayerMask);

			// A null tag means no filtering; otherwise hits on objects with any other tag are
			// removed.
			if (tag != null && hits.Count > 0)
				hits.RemoveAll(h => h.collider.gameObject.CompareTag(tag) == false);

			return hits;
		}

		public List<RectButton> GetHitButtons(string tag)
		{
			List<RaycastHit> hits = RaycastAtCurrentMousePosition(tag);
			// Hit colliders without a RectButton give null entries, which the next line drops.
			List<RectButton> buttons = hits.Extract(hit => hit.collider.GetComponent<RectButton>());

			return buttons.FindAll(btn => btn != null);
		}

		public void OnInputHold(string tag)
		{
			CheckButtonImpact(tag, (btn, hit) => btn.OnPointerHold(hit));
		}

		public void OnInputUp(string tag, Action<RectButton> onPressed)
		{
			CheckButtonImpact(tag, (btn, hit) =>
			{
				// onPressed fires only if the pointer is still over the button's hit box on
				// release, so dragging off a button cancels the press.
				if (hit)
					onPressed.AttemptInvoke(btn);
				btn.OnPointerUp(hit);
			});

			// The registered buttons belong to one press, so they are dropped once it ends.
			ClearButtons();
		}

		private void CheckButtonImpact(string tag, Action<RectButton, bool> handler)
		{
			// Sanitise list, first
			m_Buttons.RemoveAll(btn => btn == null || btn.gameObject == null);

			// One raycast serves all registered buttons.
			List<RaycastHit> hits = RaycastAtCurrentMousePosition(tag);
			for(int i = 0; i < m_Buttons.Count; ++i)
			{
				// If no hit uses this button's HitBox, Find returns a default RaycastHit whose
				// collider is null, which the next line reports as false.
				RaycastHit hit = hits.Find(obj => obj.collider == m_Buttons[i].HitBox);
				handler(m_Buttons[i], hit.collider != null);
			}
		}

		private List<RectButton> m_Buttons = new List<RectButton>();
		private float m_Distance;
		private int m_LayerMask;
		private Camera m_Camera;
	}
}
