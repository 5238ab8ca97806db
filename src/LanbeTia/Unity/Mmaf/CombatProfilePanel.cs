/*
 * Shows nickname, discipline style and level for two fighter profiles, with one CombatProfileSide
 * built over each of the Right and Left child rects in Awake; Initialise must come after Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
  public class CombatProfilePanel : MonoBehaviour
  {
    private class CombatProfileSide
    {
      private Text m_TxtNickname;
      private Text m_TxtStyle;
      private Text m_TxtLevel;

      /// <summary>
      /// Text paths are relative to the side's own rect, so both sides use the same child names.
      /// </summary>
      public CombatProfileSide(RectTransform root)
      {
        m_TxtNickname = root.FindComponent<Text>("TxtNickname");
        m_TxtStyle = root.FindComponent<Text>("TxtStyle");
        m_TxtLevel = root.FindComponent<Text>("Label/Txt");
      }

      public void Initialise(FighterProfile profile)
      {
        m_TxtStyle.text = profile.GetDisciplineStyle();
        m_TxtLevel.text = profile.State.Level.ToString(2);
        m_TxtNickname.text = profile.Name;
      }
    }

    private CombatProfileSide m_Right;
    private CombatProfileSide m_Left;

    private void Awake()
    {
      m_Right = new CombatProfileSide(transform.FindRect("Right"));
      m_Left = new CombatProfileSide(transform.FindRect("Left"));
    }

    public void Initialise(FighterProfile left, FighterProfile right)
    {
      m_Right.Initialise(right);
      m_Left.Initialise(left);
    }
  }
}
