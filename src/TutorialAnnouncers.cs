/*
 * Serializable table of announcer sprites that maps each TutorialAnnouncer value to its sprite set
 * in the inspector; any value without a case, such as None, gives null.
 */
using LanbeTia.Mobile.T92;

using UnityEngine;

[System.Serializable]
public class TutorialAnnouncers
{
  [SerializeField]
  private Sprite m_TJ1;

  [SerializeField]
  private Sprite m_Bas1;

  [SerializeField]
  private Sprite m_Bas2;

  [SerializeField]
  private Sprite m_Bas3;

  [SerializeField]
  private Sprite m_Bas4;



  public Sprite GetSprite(TutorialAnnouncer announcer)
  {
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
      default:
        return null;
    }
  }
}
