// Engine stand-in: the UI controls the game names (Selectable, Slider, Scrollbar, InputField).
// No input reaches them; each keeps the value the game sets and reads.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        /// <summary>Selects this control. There is no pointer or keyboard focus here to move.</summary>
        public virtual void Select()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        private float m_MinValue;
        private float m_MaxValue = 1f;
        private float m_Value;
        private RectTransform m_FillRect;

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }

        /// <summary>The fill graphic. On a blank placeholder slider it is the blank "Fill Area/Fill" the scene would have given it.</summary>
        public RectTransform fillRect
        {
            get
            {
                if (m_FillRect == null && Placeholder.Is(gameObject))
                {
                    m_FillRect = (RectTransform)Placeholder.MakePath(transform, "Fill Area/Fill").gameObject.AddComponent<RectTransform>();
                }
                return m_FillRect;
            }
            set { m_FillRect = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        private float m_Value;
        private float m_Size = 0.2f;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }

        public float size
        {
            get { return m_Size; }
            set { m_Size = Mathf.Clamp01(value); }
        }
    }

    public class InputField : Selectable
    {
        private string m_Text = "";
        private int m_CharacterLimit;

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) m_Text = m_Text.Substring(0, m_CharacterLimit);
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = value;
                text = m_Text;
            }
        }

        /// <summary>Opens the field for typing. There is no keyboard here; the text changes only when set.</summary>
        public void ActivateInputField()
        {
        }
    }
}
