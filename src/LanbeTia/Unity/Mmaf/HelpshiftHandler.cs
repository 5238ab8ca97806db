/*
 * Wraps one Helpshift SDK instance and forwards install, login, FAQ and conversation requests to
 * it. Construct fetches the instance, and every other method calls through m_Support, so Construct
 * has to run first.
 */
using LanbeTia.Unity.Mmaf;
using Helpshift;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class HelpshiftHandler : Singleton<HelpshiftHandler>
    {
        #region Private Fields

        private HelpshiftSdk m_Support;

        #endregion Private Fields

        #region Static Fields

        /// <summary>
        /// Maps each HelpshiftFaq value to the FAQ id string passed to the SDK by ShowFaq; a value
        /// missing from this table makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<HelpshiftFaq, string> Ids = new Dictionary<HelpshiftFaq, string>
        {
            { HelpshiftFaq.DailyChallenge, "34" },
            { HelpshiftFaq.DeckStats, "35" },
            { HelpshiftFaq.SkillPreview, "36" },
            { HelpshiftFaq.Sponsor, "37" },
            { HelpshiftFaq.SessionOverview, "38" }
        };

        #endregion Static Fields

        #region Singleton Methods

        /// <summary>
        /// Single initialisation using explicit construct from the singleton type.
        /// </summary>
        protected override void Construct()
        {
            m_Support = HelpshiftSdk.getInstance();
        }

        #endregion Singleton Methods

        #region Public Methods

        /// <summary>
        /// Install the Helpshift SDK.
        /// </summary>
        public void Install()
        {
            m_Support.install();
        }

        /// <summary>
        /// Login to Helpshift.
        /// </summary>
        public void Login()
        {
            // Falls back to the literal Email when there is no user or the user has no email, so
            // login always gets a non-empty value.
            string m_Email = "Email";
            if (GameState.User != null && !string.IsNullOrEmpty(GameState.User.Email))
            {
                m_Email = GameState.User.Email;
            }

            // The device id serves as the user identifier, and the name is always the literal
            // Name.
            m_Support.login(Device.DeviceId, "Name", m_Email);

            // Set the language to English.
            m_Support.setSDKLanguage("en");
        }

        public void ShowFaqs()
        {
            m_Support.showFAQs();
        }

        public void ShowFaq(HelpshiftFaq faq)
        {
            m_Support.showSingleFAQ(Ids[faq]);
        }

        public void ShowConversation()
        {
            m_Support.showConversation();
        }

        #endregion Public Methods
    }
}
