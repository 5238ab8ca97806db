/*
 * Shows one side of a match-history entry: the username coloured by result, plus the nickname and
 * level. The text components are found among the children in Awake.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public class MatchHistoryUserPanel : MonoBehaviour
    {
        private Text m_TxtUsername;
        private Text m_TxtNickname;
        private Text m_TxtLevel;

        private void Awake()
        {
            m_TxtUsername = transform.FindComponent<Text>("TxtUsername");
            m_TxtNickname = transform.FindComponent<Text>("TxtNickname");
            m_TxtLevel = transform.FindComponent<Text>("Level/Txt");
        }

        /// <summary>
        /// Relies on Awake having cached the text fields.
        /// </summary>
        public void Initialise(MatchHistoryUser user)
        {
            m_TxtUsername.color = GetColour(user.Won);
            m_TxtUsername.text = user.Username;
            m_TxtNickname.text = user.Nickname;
            m_TxtLevel.text = user.Level.ToString(2);
        }

        private Color GetColour(bool won)
        {
            // Green for the winner and red for the loser, both fully opaque, given as 0 to 255
            // channel values.
            return won ? RGB.Normalise(9, 255, 0, 255) : RGB.Normalise(255, 5, 0, 255);
        }
    }
}
