/*
 * Drives a single buff indicator. Awake caches child parts found by path under the object.
 * Initialise fills the popout title and body from localisation keys built from the object's name,
 * and shows the button only for a positive amount. Long-press handlers open and close the popout,
 * which opens only while the icon is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class BuffIcon : MonoBehaviour
    {
        protected AnimationPlayer m_Animation;
        protected RectTransform m_RectIcon;

        RectTransform m_Transform;
        RectTransform m_Popout;
        RectButton m_Button;
        Text m_TxtTitle;
        Text m_TxtBody;

        /// <summary>
        /// Reads the icon's activeInHierarchy, so this is false whenever the button or any parent
        /// is inactive, not only when the icon itself is switched off.
        /// </summary>
        public bool IsActive { get { return m_RectIcon.gameObject.activeInHierarchy; } }

        protected virtual void Awake()
        {
            m_Transform = transform.GetRect();
            m_Button = m_Transform.FindComponent<RectButton>("Button");
            m_RectIcon = m_Transform.FindRect("Button/Icon");
            m_Animation = m_RectIcon.GetComponent<AnimationPlayer>();
            m_Popout = m_Transform.FindRect("Button/Popout");
            m_TxtTitle = m_Popout.FindComponent<Text>("Content/TxtTitle");
            m_TxtBody = m_Popout.FindComponent<Text>("Content/TxtBody");
        }

        public void Initialise(int amount)
        {
            // For an object named "Rage" the keys become "combat-rage-title" and
            // "combat-rage-body"; only the body text receives the amount.
            var title = string.Format("combat-{0}-{1}", name.ToLower(), "title");
            var body = string.Format("combat-{0}-{1}", name.ToLower(), "body");
            m_TxtBody.LocaliseText(body, amount);
            m_TxtTitle.LocaliseText(title);

            // An amount of zero or less leaves the button in whatever state it already had, since
            // Initialise never hides it.
            if (amount > 0)
                Show();
        }

        public void SetPosition(float x)
        {
            m_Transform.SetAnchorPos(x);
        }

        public void Hide()
        {
            Toggle(false);
            HidePopout();
        }

        void Show()
        {
            Toggle(true);
            m_Animation.Play("Pop");
        }

        void Toggle(bool state)
        {
            m_Button.SetActive(state);
        }

        void ShowPopout()
        {
            if (IsActive)
                m_Popout.SetActive(true);
            else
                HidePopout();
        }

        void HidePopout()
        {
            m_Popout.SetActive(false);
        }

        public void OnBtnLongBegin(Interaction eventData)
        {
            ShowPopout();
        }

        public void OnBtnLongEnd(Interaction eventData)
        {
            HidePopout();
        }
    }
}
