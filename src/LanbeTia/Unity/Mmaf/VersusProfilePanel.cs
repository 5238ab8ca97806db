/*
 * Fills the versus screen's two profile sides, opponent and player, each a VersusProfileSide
 * wrapping an Info view and an Empty view. A null profile shows the Empty view, which also holds
 * the opponent's wait-time text. A real profile fills nickname, username, attack style and level,
 * and optionally health and stamina.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class VersusProfilePanel : HudPanel
    {
        protected override void Awake()
        {
            base.Awake();

            // Both sides are built from child rects named Opponent and Player, so each expects the
            // same inner hierarchy.
            m_Opponent = new VersusProfileSide(m_Transform.FindRect("Opponent"));
            m_Player = new VersusProfileSide(m_Transform.FindRect("Player"));
        }

        VersusProfileSide m_Opponent;
        VersusProfileSide m_Player;

        public void InitialiseOpponent(FighterProfile profile, Boolean vitals)
        {
            m_Opponent.Initialise(profile, vitals);
        }

        /// <summary>
        /// Only the opponent side shows a wait time.
        /// </summary>
        public void SetWaitTime(int average, int current)
        {
            m_Opponent.SetWaitTime(average, current);
        }

        public void InitialisePlayer(FighterProfile profile, Boolean vitals)
        {
            m_Player.Initialise(profile, vitals);
        }

        class VersusProfileSide
        {
            /// <summary>
            /// All the child lookups run once here, so Initialise and the setters touch only the
            /// cached references.
            /// </summary>
            public VersusProfileSide(RectTransform root)
            {
                m_Empty = root.FindRect("Empty");
                m_Info = root.FindRect("Info");
                m_TxtNickname = m_Info.FindComponent<Text>("TxtNickname");
                m_TxtUsername = m_Info.FindComponent<Text>("TxtUsername");
                m_RectStyle = m_Info.FindRect("Style");
                m_TxtStyle = m_RectStyle.FindComponent<Text>("TxtStyle");
                m_TxtLevel = m_RectStyle.FindComponent<Text>("Label/Txt");
                m_TxtHealth = m_Info.FindComponent<Text>("Stats/Health/Txt");
                m_TxtStamina = m_Info.FindComponent<Text>("Stats/Stamina/Txt");
                m_TxtWaitTime = m_Empty.FindComponent<Text>("TxtTime");
            }

            public void Initialise(FighterProfile profile, Boolean vitals)
            {
                // Exactly one of Info and Empty is shown. With no profile nothing else is written,
                // so the text keeps its earlier values.
                m_Info.SetActive(profile != null);
                m_Empty.SetActive(profile == null);

                if (profile != null)
                {
                    // The username is null for a profile without a user, and Force then hides the
                    // username text.
                    String username = profile.User != null ? profile.User.Name : null;
                    String attack = profile.Decks.Active.Name;
                    // The active deck's name is used unless the active deck is invalid. In that
                    // case the primary disciplines are localised and joined with commas.
                    if (!profile.Decks.IsActiveValid())
                    {
                        attack = profile.State.PrimaryDisciplines.Stringify(s => s.ToLocalisedString(), ", ");
                    }
                    Force(username, profile.Name, attack, profile.State.Level);
                    // Health and stamina are written only when asked for, and otherwise keep
                    // whatever they showed before.
                    if (vitals)
                    {
                        SetVitals(profile.State.TotalHealth, profile.State.TotalStamina);
                    }
                }
            }

            public void SetVitals(Int32 health, Int32 stamina)
            {
                m_TxtHealth.text = health.ToString();
                m_TxtStamina.text = stamina.ToString();
            }

            public void Force(String username, String nickname, String style, Int32 level)
            {
                m_TxtUsername.SetActive(username != null);
                m_TxtUsername.text = username ?? String.Empty;
                m_TxtNickname.text = nickname;
                m_TxtLevel.text = level.ToString(2);
                m_TxtStyle.text = style;
                // The style rect is resized to the new style text's width after the text is set.
                m_RectStyle.StretchToFitWidth(m_TxtStyle, 2);
            }

            public void SetWaitTime(int average, int current)
            {
                // Sides whose Empty view has no TxtTime child are skipped.
                if (m_TxtWaitTime != null)
                {
                    // N0 formats with group separators and no decimals, so 1234 shows as 1,234 in
                    // an English culture.
                    m_TxtWaitTime.LocaliseText("versus-waiting-time", average.ToString("N0"), current.ToString("N0"));
                }
            }

            RectTransform m_RectStyle;

            RectTransform m_Empty;
            RectTransform m_Info;

            Text m_TxtNickname;
            Text m_TxtUsername;
            Text m_TxtStyle;
            Text m_TxtLevel;
            Text m_TxtHealth;
            Text m_TxtStamina;
            Text m_TxtWaitTime;
        }
    }
}
