using UnityEngine;
using UnityEngine.UI;
using System;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Tutorial announcers.
	/// </summary>
  [Serializable]
	public class TutorialAnnouncers
	{
    [SerializeField] private Sprite m_TJ1;
    [SerializeField] private Sprite m_Bas1;
    [SerializeField] private Sprite m_Bas2;
    [SerializeField] private Sprite m_Bas3;
    [SerializeField] private Sprite m_Bas4;

    /// <summary>
    /// Gets the specified sprite.
    /// </summary>
    public Sprite GetSprite(TutorialAnnouncer announcer)
    {
      // Any announcer value not listed here returns null.
      switch (announcer)
      {
        case TutorialAnnouncer.TJ1:
          return m_TJ1;
        case TutorialAnnouncer.Bas1:
          return m_Bas1;
        case TutorialAnnouncer.Bas2:
          return m_Bas2;
        case TutorialAnnouncer.Bas3:
          return m_Bas3;
        case TutorialAnnouncer.Bas4:
          return m_Bas4;
      }

      return null;
    }
  }

  public class TutorialStandaloneDialog : TutorialDialog
  {
    protected override void Awake()
    {
      base.Awake();
      m_BtnClose = transform.FindComponent<RectButton>("BtnClose");
      Opened += OnAnnouncerEntered;
    }

    protected override void Start()
    {
      base.Start();
      // Close stays disabled until the dialog has opened, so it cannot be dismissed halfway
      // through its entrance.
      m_BtnClose.ToggleInteractable(false);
    }

    private void OnAnnouncerEntered()
    {
      m_BtnClose.ToggleInteractable(true);
    }

    protected virtual void DialogClosed()
    {
      TutorialStandalone standalone = Data as TutorialStandalone;

      // TutorialDialog.OnBtnClose has already advanced the area's standalone index, so this
      // requests the next tutorial dialog for that area.
      Dialogger.Instance.TutorialStandalone(standalone.Area);
    }

    public override void Close()
    {
      // Disabling Close first stops a second press from registering DialogClosed twice.
      m_BtnClose.ToggleInteractable(false);

      Closed += DialogClosed;
      base.Close();
    }
  }
}
