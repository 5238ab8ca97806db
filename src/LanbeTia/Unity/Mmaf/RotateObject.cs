using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Turns its object at a steady speed while enabled, as a turntable for a model on show.
	/// </summary>
	public class RotateObject : MonoBehaviour
	{
		/// <summary>
		/// Degrees per second about each local axis.
		/// </summary>
		[SerializeField]
		private Vector3 m_Speed = new Vector3(0f, 30f, 0f);

		private Quaternion m_StartRotation;

		private void Awake()
		{
			m_StartRotation = transform.localRotation;
		}

		private void Update()
		{
			transform.localRotation *= Quaternion.Euler(m_Speed * Time.deltaTime);
		}

		/// <summary>
		/// Turns the object back to the rotation it started with.
		/// </summary>
		public void ResetRotation()
		{
			transform.localRotation = m_StartRotation;
		}
	}
}
