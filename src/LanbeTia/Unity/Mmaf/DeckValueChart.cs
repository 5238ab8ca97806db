/*
 * Shows deck counts as numbered labels, one per child under Values, keyed by the child's name.
 * ClearChart resets each label to 0, and InitialiseSegment writes a count to the label whose name
 * matches the key, ignoring unknown keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Chart to display deck values.
    /// </summary>
    public class DeckValueChart : DeckChart
    {
        /// <summary>
        /// Deck value component.
        /// </summary>
        class DeckValue
        {
            #region Methods

            public DeckValue(RectTransform rect)
            {
                // Either component may be missing; SetValue checks both for null.
                m_Group = rect.GetComponent<CanvasGroup>();
                m_Txt = rect.FindComponent<Text>("Txt");
            }

            public void SetValue(int value)
            {
                if (m_Txt != null)
                {
                    // N0 gives a whole number with the current culture's group separators, for
                    // example 1234 as 1,234.
                    m_Txt.text = value.ToString("N0");
                }

                if (m_Group != null)
                {
                    // Zero or negative values dim the label to 40% opacity and positive values
                    // show it fully, so cleared labels appear dimmed.
                    m_Group.alpha = value > 0 ? 1f : 0.4f;
                }
            }

            #endregion
            #region Variables

            private CanvasGroup m_Group;
            private Text m_Txt;

            #endregion
        }

        /// <summary>
        /// The value components.
        /// </summary>
        private Dictionary<string, DeckValue> m_Texts;

        /// <summary>
        /// <see cref="MonoBehaviour"/> awake callback.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_Texts = new Dictionary<string, DeckValue>();

            var rects = m_Transform.FindComponents<RectTransform>("Values");

            for (int i = 0; i < rects.Count; i++)
            {
                // Dictionary.Add throws on a repeated child name, so each child under Values needs
                // a unique name.
                m_Texts.Add(rects[i].name, new DeckValue(rects[i]));
            }
        }

        /// <summary>
        /// <see cref="DeckChart"/> clear callback.
        /// </summary>
        protected override void ClearChart()
        {
            foreach (var text in m_Texts.Values)
            {
                text.SetValue(0);
            }
        }

        /// <summary>
        /// <see cref="DeckChart"/> segment callback.
        /// </summary>
        protected override void InitialiseSegment(string name, int value)
        {
            if (m_Texts.ContainsKey(name))
            {
                m_Texts[name].SetValue(value);
            }
        }
    }
}
