/*
 * A timing minigame: a slider swings up and down the bar on a sine wave while the target grows and
 * shrinks, and a press scores when a slider edge lies inside the target. Session parameters set
 * the target range, the pulse, the speeds and the slider scale, then the target is randomised.
 * Each hit raises the score and the pattern count, and every m_MultiplierPatterns hits the
 * multiplier rises and the swing speeds up. A miss drops the multiplier and restores the starting
 * speed. Motion and input pause during the success or fail animation and resume in PatternReset.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class SwingBar : Minigame
{
    RectTransform m_Bar;
    RectTransform m_Slider;
    RectTransform m_Target;

    Image m_TargetImage;
    Image m_SliderImage;

    int m_MultiplierPatterns;
    bool m_PingPong;

    float m_BarTimeElapsed;
    float m_BarSize;
    float m_TargetHeight;

    float m_PulseSize;
    float m_PulseSpeed;

    float m_MinTargetPosition;
    float m_MaxTargetPosition;

    float m_MinTargetHeight;
    float m_MaxTargetHeight;

    float m_BarSpeed;
    float m_InitialBarSpeed;
    float m_BarIncrement;
    float m_BarMaxSpeed;

    float m_SliderScale;

    protected override void Awake()
    {
        base.Awake();

        m_Bar = transform.FindComponent<RectTransform>("Bar");
        m_Slider = m_Bar.FindComponent<RectTransform>("Slider");
        m_Target = m_Bar.FindComponent<RectTransform>("Target");

        m_TargetImage = m_Target.FindComponent<Image>("ImgBg");
        m_SliderImage = m_Slider.GetComponent<Image>();

        // Half the bar height, which is the largest distance from the centre that the slider can
        // travel.
        m_BarSize = m_Bar.sizeDelta.y * 0.5f;
        m_PingPong = true;
    }

    public override void EndMinigame()
    {
        base.EndMinigame();

        m_PingPong = false;
        m_Bar.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();

        if (m_PingPong)
        {
            MoveBar();
            PulseTarget(Time.time);
        }
    }

    protected override void AssignParameters()
    {
        base.AssignParameters();

        m_MultiplierPatterns = m_Session.GetIntParam(1);
        m_TargetHeight = m_Session.GetFloatParam(2);

        m_PulseSize = m_Session.GetFloatParam(3);
        m_PulseSpeed = m_Session.GetFloatParam(4);

        m_MinTargetPosition = m_Session.GetFloatParam(5);
        m_MaxTargetPosition = m_Session.GetFloatParam(6);

        m_MinTargetHeight = m_Session.GetFloatParam(7);
        m_MaxTargetHeight = m_Session.GetFloatParam(8);

        m_BarSpeed = m_Session.GetFloatParam(10);
        m_BarIncrement = m_Session.GetFloatParam(11);
        m_BarMaxSpeed = m_Session.GetFloatParam(12);

        m_SliderScale = m_Session.GetFloatParam(13);

        // Kept so that a miss can put the speed back to the session value.
        m_InitialBarSpeed = m_BarSpeed;

        var scale = m_Slider.localScale;
        scale.y = m_SliderScale;
        m_Slider.localScale = scale;

        RandomiseTarget();
    }

    protected override void CompletePattern()
    {
        base.CompletePattern();

        PlayTextFeedback(MinigameSuccess.Success);

        if (m_CurrentPattern == m_MultiplierPatterns)
           {
            IncreaseMultiplier();
            m_CurrentPattern = 0;

            // Speed only grows while it is below the cap, so it can pass the cap by less than one
            // increment: speed 2, increment 0.5 and cap 2.8 give 2.5, then 3.0, then it stays
            // there.
            if (m_BarSpeed < m_BarMaxSpeed)
            {
                m_BarSpeed += m_BarIncrement;
            }
        }
    }

    void SetTargetPosition(float yPos)
    {
        var pos = m_Target.anchoredPosition;
        pos.y = yPos;
        m_Target.anchoredPosition = pos;
    }
 
    void MoveBar()
    {
        // Speed scales the phase of the sine, so doubling m_BarSpeed doubles the swing frequency.
        m_BarTimeElapsed += Time.deltaTime * m_BarSpeed;

        var sinFloat = Mathf.Sin(m_BarTimeElapsed);
        var size = sinFloat;
        // The amplitude is half the bar minus the slider's scaled height: a bar of 400 and a
        // slider of 40 at scale 1 give 200 - 40 = 160, so the slider centre moves between -160 and
        // 160.
        size *= m_BarSize - m_Slider.sizeDelta.y * m_Slider.localScale.y;

        var pos = m_Slider.anchoredPosition;
        pos.y = size;
        m_Slider.anchoredPosition = pos;
    }

    void PulseTarget(float time)
    {
        // https://www.desmos.com/calculator
        // f{-(x-b)^{2}/2ç^{2}}
        // b = center
        // ç = width

        var a = m_PulseSize;
        var b = 0;
        var ç = 1;
        var x = Mathf.Sin(time * m_PulseSpeed);

        // x swings between -1 and 1, so the factor runs from a times exp(-0.5), about 0.61a, at
        // the ends up to a at x = 0, and the target height follows m_TargetHeight times that
        // factor.
        var risingFunc = a * Mathf.Exp( -((x - b) * (x - b)) / 2 * (ç * ç));

        var size = m_Target.sizeDelta;
        size.y = m_TargetHeight * risingFunc;
        m_Target.sizeDelta = size;
    }

    void RandomiseTarget()
    {
        SetTargetPosition(Random.Range(m_MinTargetPosition, m_MaxTargetPosition));
        m_TargetHeight = Utilities.GetRandom(m_MinTargetHeight, m_MaxTargetHeight);
    }

    void SetAlphas(bool full)
    {
        if (!full)
        {
            m_TargetImage.SetAlpha(AlphaMin);
            m_SliderImage.SetAlpha(AlphaMin);
        }
        else
        {
            m_TargetImage.SetAlpha(1f);
            m_SliderImage.SetAlpha(1f);
        }
    }

    void PatternReset()
    {
        m_TargetImage.SetAlpha(1f);
        RandomiseTarget();
        m_PingPong = true;
        Pressable = true;
    }

    public override void OnBtnInput(Interaction eventData)
    {
        if (Pressable)
        {
            var halfTargetHeight = m_Target.sizeDelta.y * 0.5f;

            var targetMax = m_Target.anchoredPosition.y + halfTargetHeight;
            var targetMin = m_Target.anchoredPosition.y - halfTargetHeight;

            var halfSliderHeight = m_Slider.sizeDelta.y * m_Slider.localScale.y * 0.5f;

            var sliderMax = m_Slider.anchoredPosition.y + halfSliderHeight;
            var sliderMin = m_Slider.anchoredPosition.y - halfSliderHeight;

            // Motion and input stay stopped until the feedback animation calls PatternReset.
            m_PingPong = false;
            Pressable = false;

            // A hit needs either slider edge within (targetMin, targetMax]. A target centred at 0
            // with height 40 spans -20 to 20, and a slider at 15 with half-height 10 has its lower
            // edge at 5, inside that range.
            var success = sliderMin <= targetMax && sliderMin > targetMin;
            success |= sliderMax <= targetMax && sliderMax > targetMin;

            if (success)
            {
                SFXManager.Instance.CorrectBig();
                IncreaseScore();
                CompletePattern();
                m_PlayerController.PlaySuccess(PatternReset);
            }
            else
            {
                SFXManager.Instance.IncorrectBig();
                DecreaseMultiplier(Multiplier);
                PlayTextFeedback(MinigameSuccess.Fail);
                // A miss also restarts the pattern count, so the next multiplier step needs a full
                // run of hits again.
                m_CurrentPattern = 0;
                m_BarSpeed = m_InitialBarSpeed;
                m_PlayerController.PlayFail(PatternReset);
            }
        }
    }
}
