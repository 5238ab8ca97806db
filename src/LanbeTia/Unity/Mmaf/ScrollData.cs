/*
 * Carries the scroll state given to listeners: ScrollEvent passes it to handlers set in the
 * inspector, and ScrollData reduces each move to one signed value along the scroll axis, with
 * horizontal positions negated, alongside the raw vector position and delta.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {

    [Serializable]
    public class ScrollEvent : UnityEngine.Events.UnityEvent<ScrollData> {
    }

    public class ScrollData {
        public ScrollData() {
            this.AbsolutePos = Vector2.zero;
            this.DeltaPos = Vector2.zero;
            this.NormalisedScroll = 0;
            this.AbsoluteScroll = 0;
            this.DeltaScroll = 0;
        }

        public float NormalisedScroll { get; private set; }
        public float AbsoluteScroll { get; private set; }
        public float DeltaScroll { get; private set; }
        public Vector2 AbsolutePos { get; private set; }
        public Vector2 DeltaPos { get; private set; }

        public void OnScrolled(Vector2 oldPos, Vector2 newPos, float max, ScrollDirection direction) {
            bool isHori = direction == ScrollDirection.Horizontal;

            // Horizontal content moves left as it scrolls, so negating x turns its position into a
            // positive scroll value.
            float oldVal = isHori ? -oldPos.x : oldPos.y;

            float newVal =  isHori ?  -newPos.x : newPos.y;

            DeltaScroll = newVal - oldVal;
            // A horizontal move from x -100 to -250 with max 600 gives DeltaScroll 150,
            // AbsoluteScroll 250 and NormalisedScroll 250 / 600 ≈ 0.42; a max of 0 makes this
            // float division give infinity, or NaN when newVal is also 0.
            NormalisedScroll = newVal / max;
            AbsoluteScroll = newVal;

            DeltaPos = newPos - oldPos;
            AbsolutePos = newPos;
        }
    }
}
