/*
 * Standalone tutorial dialog whose close button is usable only while the announcer is on screen.
 * When closed, it advances the player's standalone tutorial index for the area and asks Dialogger
 * for that area's next standalone tutorial.
 */
using LanbeTia.Mobile;
using LanbeTia.Mobile.T92;
using UnityEngine;

public class TutorialStandaloneDialog : TutorialDialog
{
  protected override void Awake()
  {
    base.Awake();
    m_BtnClose = transform.FindComponent<RectButton>("BtnClose");
  }



  protected override void Start()
  {
    base.Start();
    m_BtnClose.ToggleInteractable(false);
  }



  protected override void OnAnnouncerEntered()
  {
    m_BtnClose.ToggleInteractable(true);
  }



  protected virtual void DialogClosed()
  {
    var data = m_TutorialData as TutorialStandalone;
    GameState.User.Tutorial.IncreaseStandaloneIndex(data.Area);
    Dialogger.Instance.TutorialStandalone(data.Area);
  }



  public override void Close()
  {
    m_BtnClose.ToggleInteractable(false);
    // DialogClosed is attached just before the base Close starts the exit slide, so the index
    // advances only once that close finishes.
    Closed += DialogClosed;
    base.Close();
  }
}
