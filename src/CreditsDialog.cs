/*
 * Builds and scrolls a column of localised credits text. Awake finds the scrolling container and a
 * template text. Start clones one text per credits key, stacks the clones downward and sizes the
 * container to fit them. It then tweens the container for a time based on that height and switches
 * the music. Ending the scroll, either through the button or when the tween completes, resets the
 * container, destroys the clones and closes, and closing switches the music back.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CreditsDialog : Dialog
{
    private const string CreditsBaseKey = "credits-";
    /// <summary>
    /// Scroll speed in container units per second, used to turn the container height into a tween
    /// duration.
    /// </summary>
    private const float CreditsSpeed = 64.0f;

    private static readonly List<string> CreditsKeys = new List<string>() { "staff", "thanks", "sponsors" };

    private RectTransform m_RectCredits;
    private List<Text> m_TxtCredits;
    private GameObject m_TxtClone;

    protected override void Awake()
    {
        base.Awake();

        m_RectCredits = m_Root.FindRect("Credits/Text");
        m_TxtClone = m_RectCredits.FindGameObject("TxtClone");
        m_TxtCredits = new List<Text>();
    }

    protected override void Start()
    {
        base.Start();

        m_TxtCredits = CreateCreditsText();

        float height = m_RectCredits.rect.height;
        // For example, a height of 640 gives 640 / 64 = 10 seconds, while a height of 64 gives 1
        // and is raised to the 2 second minimum. The height must already have been set by
        // CreateCreditsText.
        float time = Mathf.Max(height / CreditsSpeed, 2.0f);
        // OnStopCredits is passed as the tween's completion callback, so the dialog stops and
        // closes itself when the scroll ends.
        var mover = m_RectCredits.Create<MoveTween>(time, OnStopCredits);
        mover.Initialise(null, height, null, MoveType.Anchor);

        PrefabSingleton<MusicMan>.Instance.Credits();
    }

    public void OnBtnStopCredits(Interaction eventData)
    {
        OnStopCredits();
    }

    private void OnStopCredits()
    {
        // Tweens on the container are stopped before its position is reset.
        m_RectCredits.StopAllTweens();

        var pos = m_RectCredits.anchoredPosition;
        pos.y = -m_Root.rect.height;
        m_RectCredits.anchoredPosition = pos;

        // The texts are destroyed and the list replaced with an empty one, so the list holds
        // nothing after stopping.
        m_TxtCredits.ForEach(t => Destroy(t));
        m_TxtCredits = new List<Text>();

        Close();
    }

    public override void Close()
    {
        // Every close path, including OnStopCredits, passes through here and returns the music to
        // the gym track before the base close.
        PrefabSingleton<MusicMan>.Instance.Gym();
        base.Close();
    }

    private List<Text> CreateCreditsText()
    {
        // The template is active only while it is being cloned and is hidden again at the end.
        m_TxtClone.SetActive(true);

        float y = 0f;
        List<Text> creditsText = new List<Text>();

        for (int i = 0; i < CreditsKeys.Count; ++i)
        {
            var text = m_TxtClone.Clone<Text>();
            text.LocaliseText(CreditsBaseKey + CreditsKeys[i]);
            text.name = "Txt" + (i + 1);

            var rect = text.rectTransform;
            rect.SetParent(m_RectCredits, false);
            // Each text sits at minus the running total. With text heights of 300 and 200, the
            // first is placed at 0 and the second at -400, after which the total is 700.
            rect.SetAnchorPos(y: -y);
            rect.SetHeight(text.preferredHeight);

            y += text.preferredHeight + 100.0f;

            creditsText.Add(text);
        }

        // The container height is the sum of the text heights plus 100 per text, which includes a
        // gap after the last text.
        m_RectCredits.SetHeight(y);
        m_TxtClone.SetActive(false);

        return creditsText;
    }
}
