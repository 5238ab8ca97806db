using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// 3D preview of won equipment, with a loading overlay, a rotating model and a camera placed
	/// per equipment type.
	/// </summary>
	public class RewardEquipment : MonoBehaviour
	{
		private RewardEquipper m_Equipper;
		private RotateObject m_Rotater;
		private GameObject m_Loader;
		private Transform m_Camera;

		protected virtual void Awake()
		{
			// Get references
			m_Equipper = GetComponentInChildren<RewardEquipper>();
			m_Rotater = m_Equipper.GetComponent<RotateObject>();

			// Get references: loader
			m_Loader = GetComponentInChildren<Canvas>().gameObject;

			// Get references: camera
			m_Camera = GetComponentInChildren<Camera>().transform;
		}

		/// <summary>
		/// Always activates the object and resets rotation; turning the loader off also hides the
		/// equipped model.
		/// </summary>
		public void ToggleLoader(bool state)
		{
			// Toggle ON
			this.SetActive(true);

			// Reset rotation
			m_Rotater.ResetRotation();

			// Toggle loader
			m_Loader.SetActive(state);

			// If finished,
			if (state == false) { m_Equipper.SetActive(false); }
		}

		public void Initialise(EquippableVariant variant, Action callback)
		{
			// Reset to default camera
			SetCameraToLocation(null);

			// Disable rotator
			m_Rotater.enabled = false;

			// Toggle the loader on, holding it,
			ToggleLoader(true);

			// Match equipment layer
			m_Equipper.SetLayer(m_Equipper.gameObject.layer);

			// Enable equipment
			m_Equipper.SetActive(true);

			// Pull default animator type
			AnimatorType animatorType = Mmaf.AnimatorType.EquipmentReward;

			// If R is held,
			if (Input.GetKey(KeyCode.R)) { animatorType = Mmaf.AnimatorType.Rewards; }

			// Load animator associated with reward
			FighterController.LoadAnimatorController(animatorType, (controller) =>
			{
				// Load equipment on rewards models into hands,
				m_Equipper.Equip(controller, variant, (animator) =>
				{
					// Play animation on the equipped object and reposition camera,
					PlayAnimatorFor(variant.Equipment, animator);
					SetCameraToLocation(variant.Equipment);

					// Rematch layer & hide loader
					m_Equipper.SetLayer(this.gameObject.layer);
					m_Loader.SetActive(false);

					// Resume rotator and report complete
					m_Rotater.enabled = true;
					callback.AttemptInvoke();
				});
			});
		}

		private void PlayAnimatorFor(EquipmentProduct equipment, Animator animator)
		{
			// Pull animation for equipment type
			EquipmentAnimation anim = Singleton<Data>.Instance.Stock.FindEquipmentAnimation(equipment);

			// Play named animation on animator
			animator.Play(anim.AnimationName);
		}

		/// <summary>
		/// A null equipment is passed for the default camera position, so the lookup must accept
		/// null.
		/// </summary>
		private void SetCameraToLocation(EquipmentProduct equipment)
		{
			// Get animations for the equipment type
			EquipmentAnimation anim = Singleton<Data>.Instance.Stock.FindEquipmentAnimation(equipment);

			// Apply desired position and rotation to camera
			m_Camera.localPosition = anim.Position;
			m_Camera.localRotation = anim.Rotation;
		}
	}
}
