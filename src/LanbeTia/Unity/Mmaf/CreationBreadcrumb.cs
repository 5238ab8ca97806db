/*
 * A numbered step crumb in the creation top bar that swaps its background sprite to show selection
 * and raises Selected when its button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CreationBreadcrumb : MonoBehaviour
    {
        [SerializeField] private Sprite m_SelectedBg;
        [SerializeField] private Sprite m_StandardBg;

        private Image m_ImgBg;

        public event Action<CreationBreadcrumb> Selected = delegate { };

        public int Index { get; private set; }

        private void Awake()
        {
            // The index comes from the GameObject's name, counted from 1. A crumb named "3" gets
            // Index 2. A name that is not an integer makes int.Parse throw.
            Index = int.Parse(name) - 1;
            m_ImgBg = transform.FindComponent<Image>("Button/ImgBg");
        }

        public void ToggleSelected(bool state)
        {
            m_ImgBg.sprite = state ? m_SelectedBg : m_StandardBg;
        }

        /// <summary>Called via the Unity API.</summary>
        public void OnBtnSelected(Interaction eventData)
        {
            Selected(this);
        }
    }
}
