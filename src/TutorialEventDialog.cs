using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Tutorial step that points an animated arrow at part of the HUD and restricts input to chosen
/// buttons. Awake blocks all input; once the announcer arrives the arrow shows and the allowed
/// buttons are retagged with this dialog's tag, which re-enables input. The original tags are kept
/// in parallel order and restored on destroy. With close-on-press, tapping any of those buttons
/// closes the step; Closing is raised on close, and Loaded lets a listener take over button setup.
/// </summary>
public class TutorialEventDialog : TutorialDialog
{
  /// <summary>
  /// Holds the tags in the same order as Buttons so OnDestroy can restore them by index.
  /// </summary>
  protected List<string> m_OriginalTags;

  private TutorialEvent m_Data;

  private RectTransform m_Arrow;

  private Text m_TxtArrow;

  private bool m_PlayInfo;

  private bool CloseOnPress;

  public event Action Closing = delegate {};

  public event Action Loaded;

  public List<RectButton> Buttons { get; private set; }



  protected override void Awake()
  {
    base.Awake();
    Buttons = new List<RectButton>();
    m_OriginalTags = new List<string>();
    m_Arrow = m_Root.FindRect("Arrow");
    m_TxtArrow = m_Arrow.GetComponentInChildren<Text>();
    Opened += OnAnnouncerEntered;
    ButtonManager.Instance.ToggleInput(false);
  }



  private void Update()
  {
    if (m_PlayInfo)
    {
      // Each frame adds sin(time*15) to x, so the arrow wobbles about its start point.
      var sine = Mathf.Sin(Time.time * 15f);
      var pos = m_Arrow.anchoredPosition;
      pos.x = pos.x + sine * 1f;
      m_Arrow.anchoredPosition = pos;
    }
  }



  public void Initialise(Tutorial tutorial)
  {
    // The arrow is set before the base shows the dialog, as Opened may follow at once.
    m_Data = tutorial as TutorialEvent;
    SetArrow();
    base.Initialise(tutorial, null);
  }



  private void OnDestroy()
  {
    for (int i = 0; i < Buttons.Count; i++)
    {
      if (Buttons[i] != null)
      Buttons[i].tag = m_OriginalTags[i];
    }
  }



  public void SetButtonTags()
  {
    // None leaves every button untouched; All retags every RectButton in the scene; otherwise only
    // the buttons at the mapped HUD paths.
    if (!m_Data.ActiveButtons.Contains(TutorialButton.None))
    {
      if (m_Data.ActiveButtons.Contains(TutorialButton.All))
      {
        Buttons = FindObjectsOfType<RectButton>().ToList();
      }
      else
      {
        var buttonPaths = GetButtonPaths();

        foreach (var buttonPath in buttonPaths)
        {
          var objTag = GameObject.Find(buttonPath);
          var btn = objTag.GetComponent<RectButton>();
          Buttons.Add(btn);
        }
      }

      Buttons.ForEach(b =>
      {
        // Original tags are all saved before any tag is changed.
        m_OriginalTags.Add(b.tag);
      });

      Buttons.ForEach(b =>
      {
        b.tag = Tag;
      });
    }

    // Input is re-enabled whether or not any buttons were retagged.
    ButtonManager.Instance.ToggleInput(true);
  }



  public void SetCloseOnPress(bool state)
  {
    CloseOnPress = state;
  }



  private void SetArrow()
  {
    m_Arrow.SetActive(false);

    if (m_Data.ArrowEnabled)
    {
      m_Arrow.anchorMin = m_Data.ArrowAnchorMin;
      m_Arrow.anchorMax = m_Data.ArrowAnchorMax;
      m_Arrow.anchoredPosition = m_Data.ArrowPosition;
      // The localisation key is "tutorialevent-text-" plus the event Id plus "-arrow".
      m_TxtArrow.LocaliseText(
        typeof(TutorialEvent).Name.ToLower() + "-text-" +
        m_Data.Id + "-arrow");

      m_Arrow.StretchToFitWidth(m_TxtArrow);
      // Fits the arrow width to its text, then pads it by 40 units.
      m_Arrow.SetWidth(m_Arrow.sizeDelta.x + 40f);
      m_PlayInfo = true;
    }
  }



  private void ToggleTransitionAssets(bool state)
  {
    bool enabled = true;
    m_Arrow.SetActive(state && m_Data.ArrowEnabled == enabled);
  }



  private void OnAnnouncerEntered()
  {
    ToggleTransitionAssets(true);

    if (TutorialState.AudioDialogs.Contains(m_Data.Id))
    {
      VoiceManager.Instance.TutorialEvent();
    }

    // The dialog sets button tags itself when nobody listens to Loaded or when it must close on
    // press; otherwise it raises Loaded instead.
    if (Loaded == null || CloseOnPress)
    {
      SetButtonTags();
    }
    else
    {
      Loaded.AttemptInvoke();
    }

    if (CloseOnPress)
    {
      Buttons.ForEach(b => { b.OnTap.Begin.AddListener(OnButtonPress); });
    }
  }



  private void OnButtonPress(Interaction eventData)
  {
    // All listeners are removed first so further taps do not close it again.
    Buttons.ForEach(b => { b.OnTap.Begin.RemoveListener(OnButtonPress); });
    Close();
  }



  protected List<string> GetButtonPaths()
  {
    const string prefix = "Gui/Canvas/";
    string hudSkills = prefix + "CombatHud/";
    string leftSkills = hudSkills + "LeftPanel/Skills/";
    string timerPause = hudSkills + "Timer/BtnPause";
    string lockArea = hudSkills + "LockArea/BtnLock";
    string cardPath3 = leftSkills + "1/LeftSkill/Button";
    string cardPath2 = leftSkills + "2/LeftSkill/Button";
    // cardPath1 points at slot "3", so Cards adds the slots in the order 3, 2, 1.
    string cardPath1 = leftSkills + "3/LeftSkill/Button";
    List<string> paths = new List<string>();

    for (int i = 0; i < m_Data.ActiveButtons.Count; i++)
    {
      switch (m_Data.ActiveButtons[i])
      {
        case TutorialButton.Cards:
          paths.Add(cardPath1);
          paths.Add(cardPath2);
          paths.Add(cardPath3);
          break;
        case TutorialButton.Options:
          paths.Add(timerPause);
          break;
        case TutorialButton.Lock:
          paths.Add(lockArea);
          break;
      }
    }

    return paths;
  }



  public override void Close()
  {
    ButtonManager.Instance.ToggleInput(true);
    base.Close();
    m_PlayInfo = false;
    // Closing starts as an empty delegate, so it has a target even with no subscribers.
    Closing.AttemptInvoke();
  }
}
