/*
 * While enabled, shows each sprite in m_Images in turn for m_Duration, rotating the list so the
 * shown sprite moves to the end.
 */
using System.Collections.Generic;
using LanbeTia.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class ImageCycler : MonoBehaviour {
        [SerializeField]
        private List<Sprite> m_Images;
        [SerializeField]
        private float m_Duration;

        private Image m_Image;

        void Awake() {
            m_Image = GetComponent<Image>();
        }

        /// <summary>
        /// Each enable starts a new chain of delayed Loop calls.
        /// </summary>
        void OnEnable() {
            Loop();
        }

        /// <summary>
        /// Needs at least one sprite, because index 0 is read on every pass.
        /// </summary>
        void Loop() {
            // Update sprite.
            m_Image.sprite = m_Images[0];

            // Move current to end of list.
            m_Images.Add(m_Images[0]);
            m_Images.RemoveAt(0);

            // Wait for next loop.
            this.WaitFor(m_Duration, Loop);
        }
    }
}
