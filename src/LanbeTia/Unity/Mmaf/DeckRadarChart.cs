/*
 * Draws deck counts on radar fills, one per child under Radar/Fill, and writes per-body-part
 * totals into three text rows. Keys take the form prefix/part: the prefix picks a RadarBar by its
 * child's name, and the part, parsed to BodyPart, picks both the segment (value minus one) and the
 * text row. Awake builds both lookups, ClearChart zeroes every segment, and Initialise adds the
 * totals after the base handling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Chart to represent the deck as a radar.
    /// </summary>
    public class DeckRadarChart : DeckChart
    {
        /// <summary>
        /// The radar images.
        /// </summary>
        private Dictionary<string, RadarBar> m_Fills;

        /// <summary>
        /// The radar values.
        /// </summary>
        private Dictionary<string, Text> m_TxtValues;

        /// <summary>
        /// <see cref="MonoBehaviour"/> awake callback.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            var rects = m_Transform.FindComponents<RectTransform>("Radar/Fill");

            m_TxtValues = new Dictionary<string, Text>();
            m_Fills = new Dictionary<string, RadarBar>();

            for (int i = 0; i < rects.Count; i++)
            {
                var bar = rects[i].FindComponent<RadarBar>("ImgFill");

                if (bar != null)
                {
                    // Fills are keyed by the child's name, which is the prefix that
                    // InitialiseSegment looks up; children without an ImgFill RadarBar are
                    // skipped.
                    m_Fills.Add(rects[i].name, bar);
                }
            }

            // Text rows are keyed "0", "1" and "2", matching child paths 0/Txt to 2/Txt. Because
            // the row is the BodyPart value minus one, only body parts with underlying values 1 to
            // 3 have a row.
            for (int i = 0; i < 3; i++)
            {
                var txt = m_Transform.FindComponent<Text>(i + "/Txt");
                m_TxtValues.Add(i.ToString(), txt);
            }
        }

        /// <summary>
        /// <see cref="DeckChart"/> clear callback.
        /// </summary>
        protected override void ClearChart()
        {
            foreach (var fill in m_Fills.Values)
            {
                for (int j = 0; j < fill.Segments; j++)
                {
                    fill.SetSegment(j, 0f);
                }
            }
        }

        public override void Initialise<T>(Dictionary<T, int> values)
        {
            base.Initialise<T>(values);

            Dictionary<BodyPart, int> bodyParts = new Dictionary<BodyPart, int>();

            foreach (var kvp in values)
            {
                var key = kvp.Key.ToString();
                var t = this.SplitKey(key);

                // Counts for keys that share a body part but have different prefixes add up, so
                // each text row shows the total across all fills.
                if (!bodyParts.ContainsKey(t.B))
                {
                    bodyParts.Add(t.B, kvp.Value);
                }
                else
                {
                    bodyParts[t.B] = bodyParts[t.B] + kvp.Value;
                }
            }

            foreach (var kvp in bodyParts)
            {
                int row = (int)kvp.Key - 1;
                m_TxtValues[row.ToString()].text = kvp.Value.ToString("N0");
            }
        }

        /// <summary>
        /// <see cref="DeckChart"/> segment callback.
        /// </summary>
        protected override void InitialiseSegment(string name, int value)
        {
            var t = this.SplitKey(name);

            var bar = m_Fills[t.A];
            int index = ((int)t.B) - 1;

            // Divides by m_Max with a floor of 1, so an m_Max of 0 doesn't divide by zero. For
            // example, value 3 with m_Max 6 gives 0.5, which SetSegment then bounds to the bar's
            // range.
            float v = (float)value / MathsExtensions.Max(m_Max, 1);
            bar.SetSegment(index, v);
        }

        private Tuple<string, BodyPart> SplitKey(string key)
        {
            // Only the first two parts are used; a key with no '/' has no second part and throws
            // on the index.
            string[] curveSplit = key.Split('/');
            var part = curveSplit[1].ParseEnum<BodyPart>();

            return Tuple.Create<string, BodyPart>(curveSplit[0], part);
        }
    }
}
