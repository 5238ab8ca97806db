/*
 * Fills the two sides of the combat profile panel with a fighter's nickname, discipline style and
 * level. Each side wraps the three Text components found under its "Left" or "Right" child.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatProfilePanel : MonoBehaviour
{
    private CombatProfileSide m_Right;
    private CombatProfileSide m_Left;

    private void Awake()
    {
        m_Right = new CombatProfileSide(transform.FindRect("Right"));
        m_Left  = new CombatProfileSide(transform.FindRect("Left"));
    }

    public void Initialise(FighterProfile left, FighterProfile right)
    {
        // The first argument fills the Left side and the second the Right, so callers pass the
        // player first.
        m_Right.Initialise(right);
        m_Left.Initialise(left);
    }

    private class CombatProfileSide
    {
        private Text m_TxtNickname;
        private Text m_TxtStyle;
        private Text m_TxtLevel;

        public CombatProfileSide(RectTransform root)
        {
            m_TxtNickname = root.FindComponent<Text>("TxtNickname");
            m_TxtStyle    = root.FindComponent<Text>("TxtStyle");
            m_TxtLevel    = root.FindComponent<Text>("Label/Txt");
        }

        public void Initialise(FighterProfile profile)
        {
            m_TxtStyle.text    = profile.GetDisciplineStyle();
            m_TxtLevel.text    = StringExtensions.ToString(profile.State.Level, 2);
            m_TxtNickname.text = profile.Name;
        }
    }
}
