/*
 * Base tutorial speech dialog that sizes and places itself from the Tutorial data and can show an
 * announcer portrait. Initialise sets width, height and anchors, hides the body, then sets up the
 * speech arrow and announcer. The announcer slides in from off-screen; the body appears when the
 * slide ends, or at once if there is no announcer. Close reverses this: the body hides, the
 * announcer slides out, then OnClosed runs.
 */
using System;

using LanbeTia.Mobile;
using LanbeTia.Mobile.T92;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : Dialog
{
  protected const float TransitionTime = 0.5f;

  [SerializeField]
  protected TutorialAnnouncers m_Announcers;

  /// <summary>
  /// Declared but never read or written in the code shown.
  /// </summary>
  protected Action m_OnTransitioned;

  protected Image m_Announcer;

  protected RectTransform m_SpeechArrow;

  protected Tutorial m_TutorialData;



  public override bool AutoPlay
  {
    get { return false; }
  }



  public override bool PlaySfx
  {
    get { return false; }
  }



  public Tutorial Data
  {
    get { return m_TutorialData; }
  }



  public virtual void Initialise(Tutorial tutorial)
  {
    m_TutorialData = tutorial;
    m_Announcer = m_Root.FindComponent<Image>("ImgAnnouncer");
    m_TxtBody.text = tutorial.BodyText;
    m_Transform.sizeDelta = new Vector2(tutorial.Dialog.Width, 0f);

    // Width comes from the data; height is fitted to the body text and then padded by 20 units.
    m_Transform.StretchToFitHeight(m_TxtBody);

    m_Transform.SetHeight(m_Transform.sizeDelta.y + 20f);
    m_Transform.anchorMin = tutorial.Dialog.AnchorMin;
    m_Transform.anchorMax = tutorial.Dialog.AnchorMax;
    m_Transform.anchoredPosition = tutorial.Dialog.Position;

    // Body starts hidden so it can appear only when the announcer has arrived.
    ToggleTransitionAssets(false);
    SetSpeechArrow();
    SetAnnouncer();
  }



  protected void SetAnnouncer()
  {
    m_Announcer.SetActive(false);

    if (m_TutorialData.Announcer != TutorialAnnouncer.None)
    {
      m_Announcer.sprite = m_Announcers.GetSprite(m_TutorialData.Announcer);
      m_Announcer.rectTransform.anchorMin = m_TutorialData.Dialog.AnchorMin;
      m_Announcer.rectTransform.anchorMax = m_TutorialData.Dialog.AnchorMax;
      // The pivot matches the anchor corner so the sprite grows away from the corner it is pinned
      // to.
      m_Announcer.rectTransform.pivot = m_TutorialData.Dialog.AnchorMin;
      m_Announcer.rectTransform.sizeDelta = m_Announcer.sprite.rect.size;
      m_Announcer.rectTransform.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
      m_Announcer.SetActive(true);
      // OnAnnouncerEntered is reached only through this slide; with no announcer it is not called
      // from this class.
      TransitionAnnouncer(true, OnAnnouncerEntered);
    }
    else
    {
      ToggleTransitionAssets(true);
    }
  }



  protected virtual void OnAnnouncerEntered()
  {

  }



  protected void TransitionAnnouncer(
    bool isIntro, Action callback = null)
  {
    // The off-screen x is 750 units to the left for left-side tutorials and 750 to the right
    // otherwise.
    var directionalFactor = m_TutorialData.IsLeft ? -750f : 750f;

    var startPos = isIntro
      ? new Vector2(directionalFactor, m_TutorialData.AnnouncerPosition.y)
      : m_Announcer.rectTransform.anchoredPosition;

    var endPos = isIntro
      ? m_TutorialData.AnnouncerPosition
      : new Vector2(directionalFactor, m_TutorialData.AnnouncerPosition.y);

    m_Announcer.rectTransform.anchoredPosition = startPos;

    if (!isIntro)
    {
      // On exit the body hides before the slide; on entry it shows only after the slide completes.
      ToggleTransitionAssets(isIntro);
    }

    var tween = m_Announcer.GetRect().Create<MoveTween>(TransitionTime,
      EaseType.QuadInOut, () =>
      {
        if (isIntro)
        {
          ToggleTransitionAssets(isIntro);
        }

        callback.AttemptInvoke();
      });
    tween.Initialise(endPos, MoveType.Anchor);
  }



  protected void SetSpeechArrow()
  {
    m_SpeechArrow = m_Transform.FindRect("Speech/ImgArrow");
    var arrowPos = m_SpeechArrow.anchoredPosition;

    if (!m_TutorialData.IsLeft)
    {
      // For right-side tutorials the arrow is flipped on both axes, pinned to the bottom-right
      // corner and its x mirrored, so 30 becomes -30.
      m_SpeechArrow.localScale = new Vector3(-1, -1, 1);
      m_SpeechArrow.anchorMin = new Vector2(1, 0);
      m_SpeechArrow.anchorMax = new Vector2(1, 0);
      arrowPos.x = -arrowPos.x;
    }

    arrowPos.y = m_TutorialData.ArrowHeight;
    m_SpeechArrow.anchoredPosition = arrowPos;
  }



  protected virtual void ToggleTransitionAssets(bool state)
  {
    var textBody = m_TxtBody.text != string.Empty;
    // The dialog stays hidden when the body text is empty, even if asked to show.
    m_Transform.SetActive(textBody && state);
  }



  public override void Close()
  {
    TransitionAnnouncer(false, OnClosed);
  }
}
