using UnityEngine;
namespace LanbeTia.Unity.Mmaf
{
    public class NetworkIcon : MonoBehaviour
    {
        private RectTransform m_Transform;

        private bool m_Active;

        private bool m_Allow;

        private void Awake()
        {
            m_Transform = transform.ToRect();
        }

        /// <summary>
        /// Toggle status
        /// </summary>
        public void ToggleActivated(bool state)
        {
            this.m_Active = state;
        }

        /// <summary>
        /// toggle shown due to network
        /// </summary>
        public void ToggleAllowed(bool state)
        {
            this.m_Allow = state;
        }

        /// <summary>
        /// Toggle when showing the UI part
        /// </summary>
        public void Toggle(bool state)
        {
            // Since && binds before ||, hiding always goes through, but showing needs both allowed
            // and active.
            if (this.m_Allow && this.m_Active || !state)
            {
                this.m_Transform.SetActive(state);
            }
        }
    }
}
