using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Makes gameobject face the camera 
	/// </summary>
	public class BillBoard : MonoBehaviour
	{
		/// <summary>
		/// We will look for the intended camera within the scene
		/// </summary>
		[SerializeField] Transform m_Target;

		/// <summary>
		/// don't change the rotation on the x axis
		/// </summary>
		[SerializeField] bool m_LockX;
		
		/// <summary>
		/// don't change the rotation on the y axiss
		/// </summary>
		[SerializeField] bool m_LockY;

		/// <summary>
		/// don't change the rotation on the z axis
		/// </summary>
		[SerializeField] bool m_LockZ;

		/// <summary>
		/// Holds the local rotation of the gameobject
		/// </summary>
		Vector3 m_LocalRotation;
		
		/// <summary>
		/// Cache transform for performance
		/// </summary>
		Transform m_Transform;
		
		/// <summary>
		/// Cache transform 
		/// </summary>
		void Awake()
		{
			m_Transform = transform;
			m_LocalRotation = m_Transform.localEulerAngles;
			
			// Awake looks up the scene camera only when no target was assigned in the inspector.
			if (m_Target == null)
				m_Target = GetTarget();
		}

		void Update() 
		{
			if (m_Target == null)
			{
				m_Target = GetTarget();
				// Skips a frame after lookup so the first rotation happens once a target exists.
				return;
			}
			
			m_Transform.LookAt(m_Target);
			// LookAt points the forward axis at the camera; the half turn points the back face at
			// it instead, for quads facing backwards.
			m_Transform.Rotate(0f, 180f, 0f, Space.Self);
			
			// Extract rotation from current object's fresh rotation 
			Vector3 localRotation = m_Transform.localEulerAngles;
			// calculate euler values based on locked values or lookat values (default)
			localRotation.x = m_LockX ? m_LocalRotation.x : localRotation.x;
			// Locked axes reuse the starting local angles captured in Awake, not the angles from
			// the previous frame.
			localRotation.y = m_LockY ? m_LocalRotation.y : localRotation.y;
			localRotation.z = m_LockZ ? m_LocalRotation.z : localRotation.z;
			
			// Set transform updated rotation:
			m_Transform.localEulerAngles = localRotation;
		}
		
		Transform GetTarget() 
		{
			if (m_Target == null)
			{
				// find the scene camera as the default target
				return CameraMan.Instance.SceneCam.transform;
			}
			// Only reached when a target already exists, where the caller never asks.
			return null;
		}
	}
}
