/*
 * Runs a two-tap ring minigame: a slider arc swings back and forth over a 135-degree track, and
 * the player taps once over the accuracy zone and once, on the way back, over the power zone.
 * Update moves the slider through MoveBar, and OnBtnInput scores each tap with CheckInput, which
 * turns the slider's position into a perfect, success or fail result. Both zones are nested
 * Segment objects, placed at random within the angle and size limits read in AssignParameters.
 * After the second tap the pattern completes, speed and multiplier change, and PatternReset is
 * handed to the player controller's success or fail call to restart the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class GolfBar : Minigame
{
    public const float DefaultZoneAlpha = 0.5f;
    /// <summary>
    /// Degrees the slider can travel, bar width included; a 15-degree bar moves its start from 0 to
    /// 120.
    /// </summary>
    private const float TotalAngles = 135.0f;
    private const float StartAngle = 0.0f;
    /// <summary>
    /// PulseSpeed is in radians per second of the sine, so one pulse cycle takes about 3.1 seconds;
    /// PulseSize is in degrees.
    /// </summary>
    private const float PulseSpeed = 2.0f;
    private const float PulseSize = 3.0f;

    private RectTransform m_RingRoot;
    private RectTransform m_Slider;
    private RectTransform m_Ring;

    private Segment m_Accuracy;
    private Segment m_Power;

    private Image m_ImgRingBg;
    private Image m_ImgRingOutline;

    private float m_BarTimeElapsed = 0.0f;
    /// <summary>
    /// 1 after the first tap or once the slider reaches the far end untapped, 2 after the second; 0
    /// means no tap has been counted in this run.
    /// </summary>
    private float m_TapCounter = 0.0f;

    private float m_MinTargetSize = 0.0f;
    private float m_MaxTargetSize = 0.0f;
    private float m_SweetSpotSize = 0.0f;

    private float m_BarSpeed = 0.0f;
    private float m_BarIncrement = 0.0f;
    private float m_InitialBarSpeed = 0.0f;
    private float m_BarMaxSpeed = 0.0f;
    /// <summary>
    /// Added on each accuracy hit and taken off again, one buff at a time, by Reset.
    /// </summary>
    private float m_SpeedBuff = 0.0f;
    private float m_BarSize = 0.0f;
    /// <summary>
    /// Hits in the current pattern; 2 means both taps scored.
    /// </summary>
    private int m_MultiplierCount = 0;
    private int m_MinScore = 0;

    private bool m_MovingBar = false;
    private bool m_Pulsing = false;


    protected override void Awake()
    {
        base.Awake();

        m_RingRoot = transform.FindRect("RingRoot");
        m_Ring = m_RingRoot.FindRect("Ring");
        m_ImgRingBg = m_Ring.GetComponent<Image>();
        m_ImgRingOutline = m_RingRoot.FindComponent<Image>("ImgOutline");
        m_Slider = m_Ring.FindComponent<RectTransform>("SliderRoot/Slider");
        RectTransform power = m_Ring.FindComponent<RectTransform>("Power");
        RectTransform accuracy = m_Ring.FindComponent<RectTransform>("Accuracy");

        m_Accuracy = new Segment(accuracy, true, PulseSpeed, PulseSize);
        m_Power = new Segment(power, false, PulseSpeed, PulseSize);

        SwapSegments(true);
    }

    public override void StartMinigame()
    {
        base.StartMinigame();
        m_Pulsing = false;
        StartBar();
    }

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

        if(m_Pulsing)
        {
            m_Accuracy.Pulse();
            m_Power.Pulse();
        }

        if(m_MovingBar)
        {
            MoveBar();
        }
    }

    protected override void AssignParameters()
    {
        base.AssignParameters();
        // Parameters are read by fixed position; the power and accuracy pairs bound where each
        // zone may start, and the target and sweet spot sizes are in degrees.
        m_MinScore = m_Session.GetIntParam(1);

        // Power
        float powerMinAngle = m_Session.GetFloatParam(2);
        float powerMaxAngle = m_Session.GetFloatParam(3);

        // Accuracy
        float accuracyMinAngle = m_Session.GetFloatParam(4);
        float accuracyMaxAngle = m_Session.GetFloatParam(5);

        m_MinTargetSize = m_Session.GetFloatParam(6);
        m_MaxTargetSize = m_Session.GetFloatParam(7);
        m_SweetSpotSize = m_Session.GetFloatParam(8);

        // Bar
        m_BarSpeed = m_Session.GetFloatParam(9);
        m_BarIncrement = m_Session.GetFloatParam(10);
        m_BarMaxSpeed = m_Session.GetFloatParam(11);
        m_SpeedBuff = m_Session.GetFloatParam(12);
        m_BarSize = m_Session.GetFloatParam(13);

        // Kept so a fail and GetUnbuffedSpeed can fall back to the starting speed.
        m_InitialBarSpeed = m_BarSpeed;

        m_Slider.localEulerAngles = Vector3.zero;
        Image target = m_Slider.GetComponent<Image>();
        float start = m_Slider.localEulerAngles.z;
        float end = start + m_BarSize;
        // The radial fill covers the bar's width in degrees: a 15-degree bar fills 15/360, about
        // 0.042, of the image.
        target.fillAmount = (Mathf.Abs(end - start)) / 360.0f;

        m_Accuracy.SetBoundaries(accuracyMinAngle, accuracyMaxAngle, m_MinTargetSize, m_MaxTargetSize);
        m_Power.SetBoundaries(powerMinAngle, powerMaxAngle, m_MinTargetSize, m_MaxTargetSize);
        m_Accuracy.SetAlpha(DefaultZoneAlpha, 1.0f);
        m_Power.SetAlpha(DefaultZoneAlpha, 1.0f);
        // Zones are placed here so they exist before the first run; StartBar places power again.
        RandomiseSegment(m_Power);
        RandomiseSegment(m_Accuracy);
    }

    private void MoveBar()
    {
        // m_BarTimeElapsed is a phase in radians and the bar speed scales how fast it grows.
        m_BarTimeElapsed += (Time.deltaTime * m_BarSpeed);
        // 0.5 - 0.5cos(t) eases from 0 at t = 0 to 1 at t = pi and back, so the slider slows near
        // each end; t = pi/2 gives 0.5.
        float progress = (-Mathf.Cos(m_BarTimeElapsed) * 0.5f) + 0.5f;
        float newAngle = progress * (TotalAngles - m_BarSize);
        m_Slider.localEulerAngles = new Vector3(0.0f, 0.0f, newAngle);

        // Moved to before the segment
        if(progress > 0.99f)
        {
            // Reaching the far end untapped counts as the first tap, so the next tap is scored
            // against power and the return sweep can end the run.
            m_TapCounter = 1.0f;
            SwapSegments(false);
        }

        // Looped round to end
        if(progress < 0.01f && m_TapCounter > 0.0f)
        {
            // With no second tap the slider gets back to the start, the pattern is dropped without
            // CheckInput or CompletePattern, and a new run starts.
            SwapSegments(true);
            Reset();
        }
    }

    private void SwapSegments(bool up)
    {
        // Only one zone shows at a time: up shows accuracy, otherwise power.
        m_Accuracy.Toggle(up);
        m_Power.Toggle(!up);
    }

    private void Reset()
    {
        m_Slider.localEulerAngles = Vector3.zero;
        m_MovingBar = false;
        m_CanPress = false;
        m_TapCounter = 0.0f;
        m_MultiplierCount = 0;
        m_BarTimeElapsed = 0.0f;
        // Only one buff is removed per reset, and GetUnbuffedSpeed never drops below the initial
        // speed.
        m_BarSpeed = GetUnbuffedSpeed();
        // StartBar only restarts movement while the game timer is enabled; otherwise the bar stays
        // still and input stays off.
        StartBar();
    }

    private float GetUnbuffedSpeed()
    {
        // Speed 3, buff 0.5 and initial 2 give 2.5; speed 2.2 gives 2.
        return Mathf.Max(m_BarSpeed - m_SpeedBuff, m_InitialBarSpeed);
    }

    private void CheckInput(Segment segment)
    {
        float start = segment.StartAngle;
        float end = segment.EndAngle;
        float sweetEnd = segment.SweetSpotEnd;
        int assessment = 0;
        int maxScore = m_Session.ScoreIncrement;
        // barPos is a single angle for the whole bar width, taken from CalculateBarAngle.
        float barPos = CalculateBarAngle(segment.Clockwise, start, sweetEnd);
        // Positive zone length for either fill direction. barDistance is measured from the
        // zone start in each case.
        float zoneSize = segment.Clockwise ? start - end : end - start;
        float barDistance = segment.Clockwise ? start - barPos : barPos - start;
        float barPercentage = barDistance / zoneSize;
        // Partial score grows with how far into the zone the bar got: zone 40 to 60, bar at 50,
        // maxScore 100 and m_MinScore 20 give 0.5 of 80, so 40 before Round is applied.
        int score = (int)((maxScore - m_MinScore) * barPercentage).Round(1);

        // Clockwise zones run downward, sweetEnd < end < start, while counter-clockwise ones run
        // upward, start < end < sweetEnd; either way the sweet spot lies just past the zone's far
        // end.
        if(segment.Clockwise)
        {
            // Perfect
            if(barPos >= sweetEnd && barPos < end)
            {
                assessment = 1;
            }
            // Success
            else if(barPos >= end && barPos < start)
            {
                assessment = 2;
            }
            // Fail
            else
            {
                assessment = 3;
            }
        }
        else
        {
            // Perfect
            if(barPos >= end && barPos < sweetEnd)
            {
                assessment = 1;
            }
            // Success
            else if(barPos >= start && barPos < end)
            {
                assessment = 2;
            }
            // Fail
            else
            {
                assessment = 3;
            }
        }

        // If player gets a high enough score we step up the multiplier
        switch(assessment)
        {
            case 1:
                SFXManager.Instance.CorrectBig();
                PlayTextFeedback(MinigameSuccess.Perfect);
                // A perfect pays the full increment whatever the bar's position.
                IncreaseScore(maxScore);
                m_MultiplierCount++;

                // Only accuracy hits add the buff, so a good first tap speeds up the return sweep.
                if(segment == m_Accuracy)
                {
                    m_BarSpeed += m_SpeedBuff;
                }

                break;

            case 2:
                SFXManager.Instance.CorrectSmall();
                PlayTextFeedback(MinigameSuccess.Success);
                IncreaseScore(score);
                m_MultiplierCount++;

                if(segment == m_Accuracy)
                {
                    m_BarSpeed += m_SpeedBuff;
                }

                break;

            case 3:
                // The heavier fail sound plays only when there is a multiplier above 1 to lose.
                if(Multiplier == 1)
                {
                    SFXManager.Instance.IncorrectSmall();
                }
                else
                {
                    SFXManager.Instance.IncorrectBig();
                }

                PlayTextFeedback(MinigameSuccess.Fail);
                DecreaseMultiplier(Multiplier);
                // A fail drops every buff at once and clears the hit count, so this pattern cannot
                // reach two hits.
                m_BarSpeed = m_InitialBarSpeed;
                m_MultiplierCount = 0;
                break;
        }
    }

    private float CalculateBarAngle(bool clockwise, float zoneStart, float sweetEnd)
    {
        // Stays 0 when none of the cases below match.
        float barPosition = 0.0f;
        float barStart = m_Slider.localEulerAngles.z;
        // The bar spans m_BarSize degrees upward from the slider's rotation.
        float barEnd = m_Slider.localEulerAngles.z + m_BarSize;

        if(clockwise)
        {
            // Crossed start of segment
            if(barStart <= zoneStart && barEnd > zoneStart)
            {
                // Only the part of the bar below zoneStart counts: zoneStart 80 and a bar from 70
                // to 90 give 75.
                barPosition = barStart + ((zoneStart - barStart) * 0.5f);
            }
            // Inside of segment zone
            else if(barStart < zoneStart && barEnd <= zoneStart)
            {
                // Bar wholly below zoneStart: its own midpoint.
                barPosition = barStart + ((barEnd - barStart) * 0.5f);
            }
            // Inside of sweet spot
            else if(barStart < sweetEnd && barEnd >= sweetEnd)
            {
                // Midpoint of the stretch from sweetEnd up to barEnd.
                barPosition = sweetEnd + ((barEnd - sweetEnd) * 0.5f);
            }
        }
        else
        {
            // Crossed start of segment
            if(barEnd >= zoneStart && barStart < zoneStart)
            {
                // Only the part of the bar above zoneStart counts: zoneStart 40 and a bar from 30
                // to 50 give 45.
                barPosition = zoneStart + ((barEnd - zoneStart) * 0.5f);
            }
            // Inside of segment zone
            else if(barEnd > zoneStart && barStart >= zoneStart)
            {
                // Bar wholly above zoneStart: its own midpoint.
                barPosition = barStart + ((barEnd - barStart) * 0.5f);
            }
            // Inside of sweet spot
            else if(barEnd > sweetEnd && barStart <= sweetEnd)
            {
                // Midpoint of the stretch from barStart up to sweetEnd.
                barPosition = barStart + ((sweetEnd - barStart) * 0.5f);
            }
        }

        return barPosition;
    }

    private void RandomiseSegment(Segment segment)
    {
        // The angle sets where the zone starts and the size its width; the sweet spot width always
        // comes from m_SweetSpotSize.
        float angle = Utilities.GetRandom(segment.MinAngle, segment.MaxAngle);
        float size = Utilities.GetRandom(segment.MinSize, segment.MaxSize);
        segment.Initialise(angle, size, m_SweetSpotSize);
    }

    private void StartBar()
    {
        if(GameTimer.IsEnabled)
        {
            // Input opens together with movement; Reset closes both.
            m_MovingBar = true;
            m_CanPress = true;
            // Power is placed again for every run, while accuracy is placed again after the first
            // tap.
            RandomiseSegment(m_Power);
            SFXManager.Instance.BarStart();
        }
    }

    private void SetAlphas(bool full)
    {
        if(!full)
        {
            // AlphaMin dims the ring while the pattern result plays.
            m_ImgRingBg.SetAlpha(AlphaMin);
            m_ImgRingOutline.SetAlpha(AlphaMin);
        }
        else
        {
            m_ImgRingBg.SetAlpha(1.0f);
            m_ImgRingOutline.SetAlpha(1.0f);
        }
    }

    private void PatternReset()
    {
        // Brings back the accuracy view and full opacity before Reset starts the next run.
        SwapSegments(true);
        SetAlphas(true);
        m_Power.SetAlpha(DefaultZoneAlpha, 1.0f);
        Reset();
    }

    public override void OnBtnInput(Interaction eventData)
    {
        if(m_CanPress == false)
        {
            return;
        }

        base.OnBtnInput(eventData);
        // A counter already forced to 1 by MoveBar makes this tap the power tap.
        m_TapCounter++;

        if(m_TapCounter == 1)
        {
            CheckInput(m_Accuracy);
            // Negating the phase keeps the slider where it is, since cosine is even, but sends it
            // back toward 0: phase 2 becomes -2, progress stays about 0.71 and then falls.
            m_BarTimeElapsed = -m_BarTimeElapsed;
            SwapSegments(false);
            // Accuracy is placed again now, while hidden, ready for the next pattern.
            RandomiseSegment(m_Accuracy);
        }

        if(m_TapCounter == 2)
        {
            CheckInput(m_Power);
            // Movement stops here and only PatternReset, through Reset, starts it again.
            m_MovingBar = false;
            SetAlphas(false);
            m_Power.SetAlpha(AlphaMin, AlphaMin);
            CompletePattern();

            // Two hits means neither tap failed in this pattern.
            if(m_MultiplierCount == 2)
            {
                SFXManager.Instance.CorrectPattern();
                IncreaseMultiplier();

                // The comparison ignores the current buff, and the new speed is capped so it is at
                // most the max once the buff is removed.
                if(GetUnbuffedSpeed() < m_BarMaxSpeed)
                {
                    // Max 4, buff 0.5, increment 1 and speed 4 with one buff: unbuffed 3.5 is
                    // below 4, so speed becomes min(5, 4.5) = 4.5, and 4 once Reset removes the
                    // buff.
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

    /// <summary>
    /// One zone on the ring: a zone image filled from StartAngle to EndAngle and a sweet spot image
    /// filled from EndAngle on to SweetSpotEnd, both radial fills turning the same way.
    /// </summary>
    private class Segment
    {
        private RectTransform m_Zone;
        private RectTransform m_SweetSpot;
        private Image m_ZoneImage;
        private Image m_SweetSpotImage;
        /// <summary>
        /// Angles set by Initialise; Pulse works from these, so pulsing never drifts.
        /// </summary>
        private float m_InitialZoneStart;
        private float m_InitialZoneEnd;
        private float m_InitialSweetSpotEnd;
        private float m_ZoneEndOffset;
        private float m_SweetSpotOffset;
        private float m_PulsingTime = 0.0f;
        private float m_PulseSpeed;
        private float m_PulseSize;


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

            // Fill direction matches the sign Initialise gives the offsets, so the images grow the
            // same way as the angles.
            m_ZoneImage.fillClockwise = Clockwise;
            m_SweetSpotImage.fillClockwise = Clockwise;
        }

        public RectTransform Root { get; private set; }
        /// <summary>
        /// Angles that CheckInput reads; they change every frame while pulsing.
        /// </summary>
        public float StartAngle { get; private set; }
        public float EndAngle { get; private set; }
        public float SweetSpotEnd { get; private set; }
        public float MinAngle { get; private set; }
        public float MaxAngle { get; private set; }
        public float MinSize { get; private set; }
        public float MaxSize { get; private set; }
        public bool Clockwise { get; private set; }


        public void Pulse()
        {
            m_PulsingTime += Time.deltaTime * m_PulseSpeed;
            // size swings between minus and plus m_PulseSize degrees; start and end move in
            // opposite directions so the zone grows and shrinks, while the sweet spot keeps its
            // width and rides on EndAngle.
            float size = Mathf.Sin(m_PulsingTime) * m_PulseSize;
            StartAngle = m_InitialZoneStart - size;
            EndAngle = m_InitialZoneEnd + size;
            SweetSpotEnd = m_InitialSweetSpotEnd + size;
            m_Zone.localEulerAngles = new Vector3(0.0f, 0.0f, StartAngle);
            m_ZoneImage.fillAmount = Mathf.Abs(EndAngle - StartAngle) / 360.0f;
            m_SweetSpot.localEulerAngles = new Vector3(0.0f, 0.0f, EndAngle);
        }

        public void Initialise(float startAngle, float endOffset, float sweetOffset)
        {
            // Clockwise zones extend downward: start 100, size 20 and sweet 5 give end 80 and
            // sweet end 75, where counter-clockwise gives 120 and 125.
            if(Clockwise)
            {
                endOffset *= -1.0f;
                sweetOffset *= -1.0f;
            }

            m_InitialZoneStart = startAngle;
            m_ZoneEndOffset = endOffset;
            m_SweetSpotOffset = sweetOffset;
            m_InitialZoneEnd = m_InitialZoneStart + m_ZoneEndOffset;
            m_InitialSweetSpotEnd = m_InitialZoneEnd + m_SweetSpotOffset;

            // Setup angles
            StartAngle = m_InitialZoneStart;
            EndAngle = m_InitialZoneEnd;
            SweetSpotEnd = m_InitialSweetSpotEnd;

            // Setup zone fill amount and angle
            m_Zone.localEulerAngles = new Vector3(0.0f, 0.0f, m_InitialZoneStart);
            m_ZoneImage.fillAmount = Mathf.Abs(m_InitialZoneEnd - m_InitialZoneStart) / 360.0f;

            // Setup sweetzone fill ammount and angle
            m_SweetSpot.localEulerAngles = new Vector3(0.0f, 0.0f, m_InitialZoneEnd);
            m_SweetSpotImage.fillAmount = Mathf.Abs(m_InitialSweetSpotEnd - m_InitialZoneEnd) / 360.0f;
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
        /// Only stores the limits; RandomiseSegment reads them to pick an angle and size.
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
