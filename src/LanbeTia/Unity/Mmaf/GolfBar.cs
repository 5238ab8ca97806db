/*
 * Runs a two-tap timing minigame on a ring. A slider sweeps out and back along a 135-degree arc,
 * and the player taps once on an accuracy zone on the way out and once on a power zone on the way
 * back. MoveBar moves the slider each frame along an eased cosine. OnBtnInput scores each tap
 * through CheckInput and CalculateBarAngle, and the nested Segment class holds each zone's angles,
 * images and random placement. Speed, multiplier and tap counters are shared across these methods.
 * After the second tap, the player controller's success or fail animation calls PatternReset,
 * which restores the ring and starts the next sweep.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class GolfBar : Minigame
    {
        public const float DefaultZoneAlpha = 0.5f;
        /// <summary>
        /// Arc in degrees the slider can cover; the bar's own width is taken off so its far edge
        /// stops at this angle.
        /// </summary>
        private const float TotalAngles = 135f;
        private const float StartAngle = 0f;
        private const float PulseSpeed = 2f;
        private const float PulseSize = 3f;

        [SerializeField]
        private UiEffect m_FxSuccess;

        private RectTransform m_RingRoot;
        private RectTransform m_Slider;
        private RectTransform m_Ring;

        /// <summary>
        /// Accuracy is built clockwise and power counter-clockwise, so their zones grow in opposite
        /// directions from their start angles.
        /// </summary>
        private Segment m_Accuracy;
        private Segment m_Power;

        private Image m_ImgRingBg;
        private Image m_ImgRingOutline;

        private float m_BarTimeElapsed;
        /// <summary>
        /// Taps in the current pattern: 0 before the first, 1 after the accuracy tap or after the
        /// bar reaches its far end untapped, and 2 after the power tap.
        /// </summary>
        private float m_TapCounter;
        private float m_MinTargetSize;
        private float m_MaxTargetSize;
        private float m_SweetSpotSize;
        private float m_BarSpeed;
        private float m_BarIncrement;
        /// <summary>
        /// Speed at the start of the round; misses and GetUnbuffedSpeed never take the speed below
        /// it.
        /// </summary>
        private float m_InitialBarSpeed;
        private float m_BarMaxSpeed;
        /// <summary>
        /// Extra speed added after an accuracy hit and taken off again by GetUnbuffedSpeed when the
        /// sweep resets.
        /// </summary>
        private float m_SpeedBuff;
        private float m_BarSize;
        /// <summary>
        /// Hits in the current pattern; 2 means both taps scored.
        /// </summary>
        private int m_MultiplierCount;
        private int m_MinScore;
        private bool m_MovingBar;
        private bool m_Pulsing;

        protected override void Awake()
        {
            base.Awake();

            m_RingRoot = transform.FindRect("RingRoot");
            m_Ring = m_RingRoot.FindRect("Ring");
            m_ImgRingBg = m_Ring.GetComponent<Image>();
            m_ImgRingOutline = m_RingRoot.FindComponent<Image>("ImgOutline");
            m_Slider = m_Ring.FindComponent<RectTransform>("SliderRoot/Slider");
            
            RectTransform power = m_Ring.FindComponent<RectTransform>("Power");
            RectTransform acc = m_Ring.FindComponent<RectTransform>("Accuracy");
            m_Accuracy = new Segment(acc, true, PulseSpeed, PulseSize);
            m_Power = new Segment(power, false, PulseSpeed, PulseSize);

            SwapSegments(true);
        }

        public override void StartMinigame()
        {
            base.StartMinigame();
            m_Pulsing = false;
            StartBar();
        }

        /// <summary>
        /// Hides the ring and stops both per-frame motions.
        /// </summary>
        public override void EndMinigame()
        {
            base.EndMinigame();
            m_RingRoot.SetActive(false);
            m_MovingBar = false;
            m_Pulsing = false;
        }

        protected override void Update()
        {
            base.Update();

            if (m_Pulsing)
            {
                m_Accuracy.Pulse();
                m_Power.Pulse();
            }

            if (m_MovingBar) MoveBar();
        }

        /// <summary>
        /// Reads session parameters 1 to 13: minimum score, power and accuracy start-angle ranges,
        /// zone size range, sweet spot size and the speed settings. The slider image is filled to
        /// the bar width; start is read back after zeroing the rotation, so it is 0, and a bar size
        /// of 18 gives 18/360 = 0.05.
        /// </summary>
        protected override void AssignParameters()
        {
            base.AssignParameters();
            m_MinScore = m_Session.GetIntParam(1);

            float m_PowerStart     = m_Session.GetFloatParam(2);
            float m_PowerEnd       = m_Session.GetFloatParam(3);
            float m_AccuracyStart  = m_Session.GetFloatParam(4);
            float m_AccuracyEnd    = m_Session.GetFloatParam(5);
            m_MinTargetSize        = m_Session.GetFloatParam(6);
            m_MaxTargetSize        = m_Session.GetFloatParam(7);
            m_SweetSpotSize        = m_Session.GetFloatParam(8);
            m_BarSpeed             = m_Session.GetFloatParam(9);
            m_BarIncrement         = m_Session.GetFloatParam(10);
            m_BarMaxSpeed          = m_Session.GetFloatParam(11);
            m_SpeedBuff            = m_Session.GetFloatParam(12);
            m_BarSize              = m_Session.GetFloatParam(13);
            
            m_InitialBarSpeed = m_BarSpeed;

            m_Slider.localEulerAngles = Vector3.zero;
            Image img = m_Slider.GetComponent<Image>();
            float start = m_Slider.localEulerAngles.z;
            float end = start + m_BarSize;
            img.fillAmount = Mathf.Abs(end - start) / 360f;
            
            m_Accuracy.SetBoundaries(m_AccuracyStart, m_AccuracyEnd, m_MinTargetSize, m_MaxTargetSize);
            m_Power.SetBoundaries(m_PowerStart, m_PowerEnd, m_MinTargetSize, m_MaxTargetSize);

            m_Accuracy.SetAlpha(DefaultZoneAlpha, 1);
            m_Power.SetAlpha(DefaultZoneAlpha, 1);

            RandomiseSegment(m_Power);
            RandomiseSegment(m_Accuracy);
        }

        /// <summary>
        /// Advances a phase by time times speed and maps it through -cos/2 + 1/2, which eases from
        /// 0 to 1 and back. The slider angle is that value times (135 - bar size), so bar size 15
        /// at phase pi/2 gives 0.5 * 120 = 60 degrees.
        /// </summary>
        private void MoveBar()
        {
            m_BarTimeElapsed += Time.deltaTime * m_BarSpeed;
            float result = -Mathf.Cos(m_BarTimeElapsed) * 0.5f + 0.5f;

            float z = result * (TotalAngles - m_BarSize);
            m_Slider.localEulerAngles = new Vector3(0, 0, z);

            // If we reach the end of the circle - reset
            if (result > 0.99f)
            {
                // Reaching the far end untapped counts as the first tap. Accuracy then scores
                // nothing and the next tap is checked against power.
                m_TapCounter = 1;
                SwapSegments(false);
            }
            // Back near the start after a tap or after reaching the far end, so the pattern
            // restarts without scoring power. At the very start the counter is 0, so this does not
            // fire.
            if (result < 0.01f && m_TapCounter > 0)
            {
                SwapSegments(true);
                Reset();
            }
        }

        /// <summary>
        /// true shows accuracy and hides power; false does the reverse.
        /// </summary>
        private void SwapSegments(bool up)
        {
            m_Accuracy.Toggle(up);
            m_Power.Toggle(!up);
        }

        /// <summary>
        /// Restarts the sweep from angle 0 with the pattern counters cleared and one speed buff
        /// taken off; StartBar moves the bar again only if the game timer is enabled.
        /// </summary>
        private void Reset()
        {
            m_Slider.localEulerAngles = Vector3.zero;
            m_MovingBar = false;
            Pressable = false;
            m_TapCounter = 0;
            m_MultiplierCount = 0;
            m_BarTimeElapsed = 0;
            m_BarSpeed = GetUnbuffedSpeed();

            StartBar();
        }

        private float GetUnbuffedSpeed()
        {
            // Takes one buff off but never goes below the starting speed: with initial 2 and buff
            // 0.5, speed 2.75 gives 2.25 and speed 2.2 gives 2.
            return Mathf.Max(m_BarSpeed - m_SpeedBuff, m_InitialBarSpeed);
        }

        /// <summary>
        /// Code 1 is inside the sweet spot past the zone's end, 2 is the rest of the zone, and 3 is
        /// a miss. A clockwise zone runs down from its start, so start &gt; end &gt; sweet end,
        /// while a counter-clockwise one runs up, so start &lt; end &lt; sweet end.
        /// </summary>
        private void CheckInput(Segment segment)
        {
            float start = segment.StartAngle;
            float end = segment.EndAngle;
            float sweet = segment.SweetSpotEnd;
            int code = 0;
            int playerScore = m_Session.ScoreIncrement;
            float barCheckAngle = CalculateBarAngle(segment.Clockwise, start, sweet);

            // Reduced score depending on how close they were to the target area
            float postAngle = (segment.Clockwise) ? (start - end) : (end - start);
            // dropOffAngle is how far into the zone the bar is and postAngle is the zone width,
            // both positive in either direction. For a counter-clockwise zone from 40 to 60, a bar
            // at 50, an increment of 100 and a minimum of 20, the ratio is 0.5 and the score is
            // (100 - 20) * 0.5 = 40.
            float dropOffAngle = (segment.Clockwise) ? (start - barCheckAngle) : (barCheckAngle - start);
            float angleRatio = dropOffAngle / postAngle;
            int newScore = (int)MathsExtensions.Round((playerScore - m_MinScore) * angleRatio, 1);

            // In the target slice
            if (segment.Clockwise)
            {
                if (barCheckAngle >= sweet && barCheckAngle < end) code = 1;
                else if (barCheckAngle >= end && barCheckAngle < start) code = 2;
                else code = 3;
            }
            else
            {
                if (barCheckAngle >= end && barCheckAngle < sweet) code = 1;
                else if (barCheckAngle >= start && barCheckAngle < end) code = 2;
                else code = 3;
            }

            switch (code)
            {
                case 1:
                    m_FxSuccess.Play();
                    PrefabSingleton<SFXManager>.Instance.CorrectBig();
                    PlayTextFeedback(MinigameSuccess.Perfect);
                    IncreaseScore(playerScore);
                    m_MultiplierCount += 1;
                    // An accuracy hit speeds up the bar for the power sweep that follows.
                    if (segment == m_Accuracy) m_BarSpeed = m_BarSpeed + m_SpeedBuff;
                    break;
                case 2:
                    m_FxSuccess.Play();
                    PrefabSingleton<SFXManager>.Instance.CorrectSmall();
                    PlayTextFeedback(MinigameSuccess.Success);
                    IncreaseScore(newScore);
                    m_MultiplierCount += 1;
                    if (segment == m_Accuracy) m_BarSpeed = m_BarSpeed + m_SpeedBuff;
                    break;
                case 3:
                    // The miss sound depends on whether a multiplier above 1 was held. The speed
                    // falls back to its starting value and the hit count is cleared, so this
                    // pattern cannot raise the multiplier.
                    if (Multiplier == 1) PrefabSingleton<SFXManager>.Instance.IncorrectSmall();
                    else PrefabSingleton<SFXManager>.Instance.IncorrectBig();
                    PlayTextFeedback(MinigameSuccess.Fail);
                    DecreaseMultiplier(Multiplier);
                    m_BarSpeed = m_InitialBarSpeed;
                    m_MultiplierCount = 0;
                    break;
            }
        }

        /// <summary>
        /// Turns the slider's span, from its angle to that angle plus the bar size, into one angle
        /// to score. Where the bar crosses the zone's start edge it takes the midpoint of the
        /// overlap, where the bar already lies on the zone side it takes the bar's midpoint, and
        /// otherwise it returns 0. Counter-clockwise example: zone start 40 and bar 35 to 50 give
        /// 40 + (50 - 40) / 2 = 45.
        /// </summary>
        private float CalculateBarAngle(bool clockwise, float zoneStart, float sweetEnd)
        {
            float angle = 0;
            float start = m_Slider.localEulerAngles.z;
            float end = m_Slider.localEulerAngles.z + m_BarSize;

            if(clockwise) {
                if (start <= zoneStart && end > zoneStart) angle = start + ((zoneStart - start) * 0.5f);
                else if (start < zoneStart && end <= zoneStart) angle = start + ((end - start) * 0.5f);
                else if (start < sweetEnd && end >= sweetEnd) angle = sweetEnd + ((end - sweetEnd) * 0.5f);
            }
            else
            {
                if (end >= zoneStart && start < zoneStart) angle = zoneStart + ((end - zoneStart) * 0.5f);
                else if (end > zoneStart && start >= zoneStart) angle = start + ((end - start) * 0.5f);
                else if (end > sweetEnd && start <= sweetEnd) angle = start + ((sweetEnd - start) * 0.5f);
            }

            return angle;
        }

        private void RandomiseSegment(Segment segment)
        {
            // Picks a start angle in the segment's angle range and a width in its size range, then
            // lays out the zone with the fixed sweet spot size.
            float startAngle = Utilities.GetRandom(segment.MinAngle, segment.MaxAngle);
            float offset = Utilities.GetRandom(segment.MinSize, segment.MaxSize);
            segment.Initialise(startAngle, offset, m_SweetSpotSize);
        }

        private void StartBar()
        {
            // After the timer is disabled a reset leaves the bar still; otherwise the power zone
            // gets a new random place for each sweep.
            if (m_Hud.GameTimer.IsEnabled)
            {
                m_MovingBar = true;
                Pressable = true;
                RandomiseSegment(m_Power);
                PrefabSingleton<SFXManager>.Instance.BarStart();
            }
        }

        private void SetAlphas(bool full)
        {
            if (!full)
            {
                m_ImgRingBg.SetAlpha(AlphaMin);
                m_ImgRingOutline.SetAlpha(AlphaMin);
            }
            else
            {
                m_ImgRingBg.SetAlpha(1);
                m_ImgRingOutline.SetAlpha(1);
            }
        }
        #region Handler Function
        /// <summary>
        /// Callback for the player controller's success or fail animation. It shows accuracy again,
        /// restores the alphas and starts a new sweep.
        /// </summary>
        private void PatternReset()
        {
            SwapSegments(true);
            SetAlphas(true);
            m_Power.SetAlpha(DefaultZoneAlpha, 1);
            Reset();
        }

        /// <summary>
        /// Only acts while Pressable is set, and both tap cases are checked in one call, so a
        /// single press handles only the tap it raises the counter to.
        /// </summary>
        public override void OnBtnInput(Interaction eventData)
        {
            if (Pressable)
            {
                base.OnBtnInput(eventData);

                m_TapCounter += 1;
                
                // first tap
                if (m_TapCounter == 1)
                {
                    CheckInput(m_Accuracy);
                    // Cosine is even, so negating the phase keeps the slider where it is, but from
                    // here it moves back toward 0.
                    m_BarTimeElapsed = -m_BarTimeElapsed;
                    SwapSegments(false);
                    RandomiseSegment(m_Accuracy);                    
                }

                // second tap
                if (m_TapCounter == 2)
                {
                    CheckInput(m_Power);
                    m_MovingBar = false;
                    SetAlphas(false);
                    m_Power.SetAlpha(AlphaMin, AlphaMin);
                    CompletePattern();

                    if (m_MultiplierCount == 2)
                    {
                        PrefabSingleton<SFXManager>.Instance.CorrectPattern();
                        // Adds the speed increment while the unbuffed speed is below the maximum,
                        // capped at maximum plus buff. With initial 2, buff 0.5, increment 0.25
                        // and max 3, a speed of 2.5 after an accuracy hit becomes min(2.75, 3.5) =
                        // 2.75, and the reset then brings it to 2.25.
                        IncreaseMultiplier();

                        if (GetUnbuffedSpeed() < m_BarMaxSpeed)
                        {
                            m_BarSpeed = Mathf.Min(m_BarSpeed + m_BarIncrement, m_BarMaxSpeed + m_SpeedBuff);
                        }
                        m_PlayerController.PlaySuccess(PatternReset);
                    }
                    else
                    {
                        m_PlayerController.PlayFail(PatternReset);
                    }
                }
            }
        }
        #endregion Handler Function

        /// <summary>
        /// One scoring zone on the ring: a zone image from a start angle to an end angle and a
        /// sweet spot image beyond the end. It holds the angles CheckInput reads and the ranges
        /// RandomiseSegment draws from.
        /// </summary>
        private class Segment
        {
            private RectTransform m_Zone;
            private RectTransform m_SweetSpot;

            private Image m_ZoneImage;
            private Image m_SweetSpotImage;

            private float m_InitialZoneStart;
            private float m_InitialZoneEnd;
            private float m_InitialSweetSpotEnd;
            private float m_ZoneEndOffset;
            private float m_SweetSpotOffset;

            private float m_PulsingTime;
            private float m_PulseSpeed;
            private float m_PulseSize;

            public RectTransform Root { get; private set; }
            public float StartAngle { get; private set; }
            public float EndAngle { get; private set; }
            public float SweetSpotEnd { get; private set; }
            public float MinAngle { get; private set; }
            public float MaxAngle { get; private set; }
            public float MinSize { get; private set; }
            public float MaxSize { get; private set; }
            public bool Clockwise { get; private set; }

            public Segment(RectTransform root, bool clockwise, float pulseSpeed, float pulseSize)
            {
                Root = root;
                Clockwise = clockwise;

                m_PulseSpeed = pulseSpeed;
                m_PulseSize = pulseSize;

                m_Zone = root.FindComponent<RectTransform>("Zone");
                m_ZoneImage = root.FindComponent<Image>("Zone");
                m_SweetSpot = root.FindComponent<RectTransform>("SweetSpot");
                m_SweetSpotImage = root.FindComponent<Image>("SweetSpot");

                m_ZoneImage.fillClockwise = Clockwise;
                m_SweetSpotImage.fillClockwise = Clockwise;
            }

            /// <summary>
            /// Swings the zone by up to the pulse size with a sine: start moves back and end and
            /// sweet end move forward by the same amount, so checks use the changed bounds. The
            /// sweet spot is only rotated to the new end, and its fill stays the same.
            /// </summary>
            public void Pulse()
            {
                m_PulsingTime += Time.deltaTime * m_PulseSpeed;
                float result = Mathf.Sin(m_PulsingTime) * m_PulseSize;

                StartAngle = m_InitialZoneStart - result;
                EndAngle = m_InitialZoneEnd + result;
                SweetSpotEnd = m_InitialSweetSpotEnd + result;

                m_Zone.localEulerAngles = new Vector3(0, 0, StartAngle);
                m_ZoneImage.fillAmount = Mathf.Abs(EndAngle - StartAngle) / 360f;
                m_SweetSpot.localEulerAngles = new Vector3(0, 0, EndAngle);
            }

            /// <summary>
            /// Clockwise segments negate both offsets so the zone extends to lower angles. For a
            /// clockwise zone with start 60, size 20 and sweet size 5, end is 40 and sweet end is
            /// 35, with a zone fill of 20/360 and a sweet spot fill of 5/360 placed at 40.
            /// </summary>
            public void Initialise(float startAngle, float endOffset, float sweetOffset)
            {
                if (Clockwise)
                {
                    endOffset *= -1f;
                    sweetOffset *= -1f;
                }

                m_InitialZoneStart = startAngle;
                m_ZoneEndOffset = endOffset;
                m_SweetSpotOffset = sweetOffset;

                m_InitialZoneEnd = m_InitialZoneStart + m_ZoneEndOffset;
                m_InitialSweetSpotEnd = m_InitialZoneEnd + m_SweetSpotOffset;

                StartAngle = m_InitialZoneStart;
                EndAngle = m_InitialZoneEnd;
                SweetSpotEnd = m_InitialSweetSpotEnd;

                m_Zone.localEulerAngles = new Vector3(0, 0, m_InitialZoneStart);
                m_ZoneImage.fillAmount = Mathf.Abs(m_InitialZoneEnd - m_InitialZoneStart) / 360f;

                m_SweetSpot.localEulerAngles = new Vector3(0, 0, m_InitialZoneEnd);
                m_SweetSpotImage.fillAmount = Mathf.Abs(m_InitialSweetSpotEnd - m_InitialZoneEnd) / 360f;
            }

            public void Toggle(bool state)
            {
                Root.SetActive(state);
            }

            public void SetAlpha(float zoneAlpha, float sweetAlpha)
            {
                m_ZoneImage.SetAlpha(zoneAlpha);
                m_SweetSpotImage.SetAlpha(sweetAlpha);
            }

            /// <summary>
            /// Stores only the ranges RandomiseSegment draws from; nothing is laid out until
            /// Initialise.
            /// </summary>
            public void SetBoundaries(float minAngle, float maxAngle, float minSize, float maxSize)
            {
                MinAngle = minAngle;
                MaxAngle = maxAngle;
                MinSize = minSize;
                MaxSize = maxSize;
            }
        }
    }
}
