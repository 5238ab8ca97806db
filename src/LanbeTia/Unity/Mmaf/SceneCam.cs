/*
 * Keeps a target position and look-at point, which LateUpdate applies to the transform each frame
 * unless a tween animation is running. Lerp hands control to move and rotate tweens, then writes
 * the end pose back as the target so LateUpdate carries on from there. ChangeFoV sets the field of
 * view of the child camera.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// A camera capable of moving and rotating along specified curves
	/// </summary>
	public class SceneCam : MonoBehaviour, ILateUpdate 
	{
		private Transform       m_Transform;

		private Vector3         m_Position;
		private Vector3         m_LookAt;

		private bool            m_Animating;

      private Camera          m_Camera;

		// Use this for initialization
		void Awake () 
		{
			m_Transform		   = transform;

			m_Position        = m_Transform.position;
			// A target one unit ahead keeps the starting orientation until a new look-at is set.
			m_LookAt			   = m_Position + m_Transform.forward;

         m_Camera          = GetComponentInChildren <Camera>(); 

			ToggleAnimating(false);
		}

		void LateUpdate()
		{
			// While a tween is animating, the stored pose is ignored so it does not fight the
			// tweens.
			if (!m_Animating)
			{
				Vector3 look 		= m_LookAt - m_Position;

				m_Transform.rotation	= Quaternion.LookRotation(look, Vector3.up);
				m_Transform.position	= m_Position;
			}
		}

		public void SetPosition(Vector3 position)
		{
			m_Position			= position;
		}

		public void SetLookAt(Vector3 target)
		{
			m_LookAt				= target;
		}

		public void Lerp(Vector3 endPos, Vector3 endLookAt, Action callback)
		{
			ToggleAnimating(true);

			Quaternion end	= Quaternion.LookRotation((endLookAt - endPos), Vector3.up);

			// Duration scales with distance and the current frame time, e.g. 7 units at 0.02
			// seconds per frame gives 0.2.
			float time		= (Vector3.Distance(m_Transform.position, endPos) / 0.7f) * Time.deltaTime;

         transform.Create <MoveTween> (time, EaseType.QuadIn).Initialise(endPos, MoveType.World);

         // Only the rotate tween's completion restores the target pose and returns control to
         // LateUpdate.
         transform.Create <RotateTween> (time, () => 
         {
            m_Position = endPos;
            m_LookAt = endLookAt;
            callback.Invoke();

            ToggleAnimating(false);}).Initialise(end, false);
		}

		public void ToggleAnimating(bool state)
		{
			m_Animating	= state;
		}

      public void ChangeFoV(float amount)
      {
         m_Camera.fieldOfView = amount;
      }
	}
}
