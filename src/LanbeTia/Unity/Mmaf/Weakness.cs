/*
 * Shows or hides a single icon image with a pop animation; SetImage shows it with a sprite, and
 * Disable hides it and clears the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	[RequireComponent(typeof(AnimationPlayer))]
	public class Weakness : MonoBehaviour
	{	
		private AnimationPlayer m_Animation;
		
		private GameObject m_GameObject;
		private Image m_ImgIcon;
		
		/// <summary>
		/// Also false when a parent is inactive, since it uses activeInHierarchy.
		/// </summary>
		public bool Active { get { return m_GameObject.activeInHierarchy; } }
		
		private void Awake()
		{
			m_ImgIcon = transform.FindComponent<Image>("ImgBg");
			
			m_Animation = GetComponent<AnimationPlayer>();
			
			m_GameObject = gameObject;
		}
		
		public void SetImage(Sprite image)
		{
			m_GameObject.SetActive(true);
			m_ImgIcon.sprite = image;
		}
		
		public void Disable()
		{
			m_GameObject.SetActive(false);
			m_ImgIcon.sprite = null;
		}
		
		public void Pop()
		{
			m_Animation.Play("Pop");
		}
		
		public void Toggle(bool state)
		{
			if(!state)
			{
				gameObject.SetActive(false);
			}
			else if(m_ImgIcon.sprite != null)
			{
				gameObject.SetActive(true);
			}
		}
	}
}
