/*
 * One tappable zone with its own countdown Timer and a fill image that grows from zero scale.
 * Enable resets the visuals and restarts the timer. Update advances the timer and, in the last two
 * seconds, starts a one-off warning highlight and sound. When the timer runs out, the zone stops
 * it, shows the fail look and raises TimerComplete. Taps are forwarded as Tapped, with the zone
 * itself as the argument.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class TargetZone : MonoBehaviour
{
    const float AlphaOut = 0.2f;
    const float AlphaFull = 1f;
    const float WarningTime = 2f;

    [SerializeField] UiEffect m_FxComplete;

    /// <summary>
    /// Both events start with an empty handler, so raising them needs no subscriber check.
    /// </summary>
    public event Action<TargetZone> Tapped = arg => { };
    public event Action TimerComplete = () => { };

    AnimationPlayer m_Animation;

    RectTransform m_Transform;
    GameObject m_Highlight;

    Timer m_Timer;

    Image m_ImgTarget;
    Image m_ImgFillPulse;
    Image m_ImgFill;

    bool m_IsPulsing;

    void Awake()
    {
        m_Transform = transform.FindRect("Button");
        m_Animation = GetComponent<AnimationPlayer>();

        m_Highlight = m_Transform.FindGameObject("ImgHighlight");

        m_ImgFillPulse = m_Transform.FindComponent<Image>("Fill/ImgPulse");
        m_ImgFill = m_Transform.FindComponent<Image>("Fill/ImgBg");
        m_ImgTarget = m_Transform.FindComponent<Image>("ImgBg");

        m_Timer = new Timer(OnTimerComplete);

        ResetZone();
        ResetFill();
        m_ImgFillPulse.SetActive(false);
        Disable();
    }

    void Update()
    {
        if (m_Timer.IsEnabled)
        {          
            m_Timer.Update(Time.deltaTime);

            // m_IsPulsing makes the warning start once per Enable rather than on every frame under
            // two seconds.
            if (m_Timer.GetTimeLeft() <= WarningTime && !m_IsPulsing)
            {
                SFXManager.Instance.CircleTimer();
                m_Highlight.SetActive(true);

                m_IsPulsing = true;
                m_Animation.StopAnimations();
                m_Animation.Play("HighlightPulse");
            }
        }
    }

    public void Initialise(float length)
    {
        m_Timer.Initialise(length);
    }

    public void ToggleTimer(bool state)
    {
        m_Timer.Toggle(state);
    }

    /// <summary>
    /// true shows the idle pulse instead of the fill; false stops it and brings back the real fill
    /// at zero scale, ready to grow.
    /// </summary>
    public void ToggleFillPulse(bool state)
    {
        if (state)
        {
            m_ImgFillPulse.SetActive(true);
            m_ImgFill.SetActive(false);
            m_Animation.Play("FillPulse");
        }
        else
        {
            m_Animation.StopAnimations();
            m_ImgFillPulse.SetActive(false);
            m_ImgFill.SetActive(true);
            m_ImgFill.transform.localScale = Vector2.zero;
        }
    }

    void OnTimerComplete()
    {
        m_Timer.Toggle(false);

        SFXManager.Instance.IncorrectBig();
        Fail();
        TimerComplete();
    }

    public void TapFail()
    {
        m_Timer.Toggle(false);
        m_ImgFillPulse.SetActive(false);
    }

    public void Enable()
    {
        m_Transform.SetActive(true);
        ResetZone();
        ResetFill();
        m_Timer.Reset();
        m_Timer.Toggle(true);

        m_IsPulsing = false;
    }

    public void Disable()
    {
        ResetZone();
        ResetFill();
        ResetHighlight();

        m_Timer.Toggle(false);
        m_Transform.SetActive(false);
    }

    void ResetHighlight()
    {
        m_Highlight.SetActive(false);
    }

    void ResetZone()
    {
        m_ImgTarget.color = Color.white;
        m_ImgTarget.SetAlpha(AlphaFull);
    }

    void ResetFill()
    {
        m_ImgFill.color = Color.white;
        m_ImgFill.transform.localScale = Vector2.zero;
        m_ImgFill.SetAlpha(AlphaFull);
    }

    public void Success()
    {
        m_Timer.Toggle(false);
        ResetHighlight();
        m_ImgFill.color = Color.green;
        // Success fades both images to AlphaOut (0.2) with a green fill; Fail instead tints the
        // target red and empties the fill.
        m_ImgTarget.SetAlpha(AlphaOut);
        m_ImgFill.SetAlpha(AlphaOut);
    }

    public void Fail()
    {
        m_ImgTarget.color = Color.red;
        ResetFill();
        ResetHighlight();
    }

    public void IncreaseFill(float increment)
    {
        // Grows x and y by the same step; callers reach full scale by passing 1/goal on each tap.
        m_ImgFill.transform.localScale += new Vector3(increment, increment);
    }

    public void PlayFxComplete()
    {
        m_FxComplete.Play();
    }

    public void OnBtnTapped(Interaction eventData)
    {
        Tapped.AttemptInvoke(this);
    }
}
