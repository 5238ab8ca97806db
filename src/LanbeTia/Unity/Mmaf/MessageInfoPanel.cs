/*
 * Shows the detail view for one message: banner, title, scrolling summary and a button group
 * chosen by message type. Reward messages can be claimed, which plays their prizes as a chain of
 * reward dialogs. Broken reward messages offer an app update or support, depending on whether the
 * app's version is below the server's. Discipline messages lead to the gym screen. The panel
 * passes those requests on through ToScreen and Refresh.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;
    using LanbeTia.Unity;

    public class MessageInfoPanel : HudPanel
    {
        public event ToScreenHandler ToScreen = (E, H) => { };
        public event Action Refresh = () => { };

        [SerializeField]
        private MessageTypeSprites m_BannerSprites;
        [SerializeField]
        private MessageCoachSprites m_CoachSprites;

        /// <summary>
        /// Holds one child of Buttons for each message type that has a child named after it; types
        /// without such a child have no entry.
        /// </summary>
        private Dictionary<MessageAreaType, RectTransform> m_Buttons;
        private ScrollArea m_ScrollArea;
        private Image m_ImgBanner;
        private Text m_TxtSummary;
        private Text m_TxtTitle;

        private MessageState m_Message;

        protected override void Awake()
        {
            base.Awake();

            m_ScrollArea = m_Transform.FindComponent<ScrollArea>("Summary");
            m_ImgBanner = m_Transform.FindComponent<Image>("ImgBanner");
            m_TxtSummary = m_ScrollArea.Content.GetComponent<Text>();
            m_TxtTitle = m_Transform.FindComponent<Text>("TxtTitle");

            RectTransform buttons = m_Transform.FindRect("Buttons");
            List<MessageAreaType> values = Utilities.GetValues<MessageAreaType>();
            m_Buttons = new Dictionary<MessageAreaType, RectTransform>();
            for (int i = 0; i < values.Count; i++)
            {
                RectTransform button = buttons.FindRect(values[i].ToString());
                if (button != null)
                {
                    m_Buttons.Add(values[i], button);
                }
            }
        }

        public void Initialise(MessageState message)
        {
            // Expects a non-null message, since its Type and Status are read straight away.
            MessageAreaType type = message.Type;
            foreach (var button in m_Buttons)
            {
                button.Value.SetActive(button.Key == type);
            }

            if (type == MessageAreaType.Reward)
            {
                bool claimed = message.Status == MessageStatus.Claimed;
                // Indexing m_Buttons throws if the group for this type was not found in Awake.
                m_Buttons[type].FindRect("BtnClaim").SetActive(!claimed);
                m_Buttons[type].FindRect("Claimed").SetActive(claimed);
            }
            else if(type == MessageAreaType.BrokenReward)
            {
                int appVersion = Game.VersionInt;
                int serverVersion = Game.ServerVersionInt;
                // The comparison is strictly below, so an app at the server's version gets the
                // support button, not the update button.
                bool olderVersion = appVersion < serverVersion;
                m_Buttons[type].FindRect("BtnUpdate").SetActive(olderVersion);
                m_Buttons[type].FindRect("BtnSupport").SetActive(!olderVersion);
            }

            // Discipline banners come from the coach sprites for the fighter's current team rather
            // than from the per-type banners.
            if(type != MessageAreaType.Discipline)
            {
                m_ImgBanner.sprite = m_BannerSprites.GetImage(type);
            }
            else
            {
                m_ImgBanner.sprite = m_CoachSprites.GetImage(GameState.Fighter.Team.CurrentTeam);//DISCIPLINE MESSAGE
            }

            m_TxtSummary.text = message.Summary;
            m_TxtTitle.text = message.Name;

            // Replaces the message's own summary with localised text, using the same version
            // comparison as the buttons.
            if(type == MessageAreaType.BrokenReward)
            {
                int appVersion = Game.VersionInt;
                int serverVersion = Game.ServerVersionInt;
                if(appVersion < serverVersion)
                {
                    string translatedString = Singleton<Localiser>.Instance.Localise("message-brokenreward-update");
                    m_TxtSummary.text = translatedString;
                }
                else
                {
                    string translatedString = Singleton<Localiser>.Instance.Localise("message-brokenreward-support");
                    m_TxtSummary.text = translatedString;
                }
            }

            // Sized after the final text is set, so the scroll area measures the summary actually
            // shown.
            m_ScrollArea.Content.SetHeight(m_TxtSummary.preferredHeight);
            m_ScrollArea.OnContentResized();

            m_Message = message;
        }

        public void OnBtnClaim(Interaction eventData)
        {
            if (m_Message.Type == MessageAreaType.Reward && m_Message.Status == MessageStatus.Unclaimed)
            {
                RewardServerMessage reward = m_Message.GetRewardMessage();
                // The message is claimed below whether or not the prizes pass these checks.
                if (reward != null && reward.IsValid && reward.IsValidVersion)
                {
                    ShowReward(reward.Prizes, 0, null);
                }

                GameState.User.Messages.ClaimMessage(m_Message.Id);
                // Sets the local status too, so the Initialise call that follows swaps BtnClaim
                // for the Claimed marker.
                m_Message.SetStatus(MessageStatus.Claimed);
                Initialise(m_Message);
                Refresh.AttemptInvoke();
            }
        }

        public void OnBtnUpdate(Interaction eventData)
        {
            if (m_Message.Type == MessageAreaType.BrokenReward)
            {
                var confirm = CanvasSingleton<Dialogger>.Instance.Confirm();
                confirm.SetTitle("old");
                confirm.SetText("i-am-old-server", Game.ServerVersion);
                confirm.SetBtnPrimaryText("i-am-old-update");
                confirm.SetBtnSecondaryText("i-am-old-cancel");
                // Only the primary button is handled; it opens the address given in the code and
                // closes the dialog.
                confirm.BtnPrimary += () =>
                {
                    Application.OpenURL("market://details?id=com.lanbetia.mmaf");
                    CanvasSingleton<Dialogger>.Instance.CloseDialog(null);
                };
            }
        }

        public void OnBtnSupport(Interaction eventData)
        {
            if (m_Message.Type == MessageAreaType.BrokenReward)
            {
                Singleton<HelpshiftHandler>.Instance.ShowConversation();
            }
        }

        /// <summary>
        /// Shows prize i and, on its primary button, opens prize i + 1, whose dialog closes this
        /// one once it has opened. With three prizes, dialogs 0, 1 and 2 appear in turn, and only
        /// the last one's button closes it and saves to the server. An empty list fails at
        /// rewards[0].
        /// </summary>
        private void ShowReward(List<Prize> rewards, int i, Dialog previous)
        {
            RewardDialog dialog = CanvasSingleton<Dialogger>.Instance.Reward();
            // Doubling is turned off for prizes from messages.
            dialog.ToggleDoubleable(false);
            dialog.Initialise(rewards[i].Reward);

            if (previous != null)
            {
                dialog.Opened += previous.Close;
            }

            dialog.BtnPrimary += () =>
            {
                if (i + 1 < rewards.Count)
                {
                    ShowReward(rewards, i + 1, dialog);
                }
                else
                {
                    dialog.Close();
                    GameState.SaveToServer();
                }
            };
        }

        public void OnBtnContinue(Interaction eventData)
        {
            if (m_Message.Type == MessageAreaType.Discipline)
            {
                // Asks the listener for the gym screen with the discipline select HUD, passing
                // their type names.
                ToScreen(typeof(GymController).Name, typeof(DisciplineSelectHud).Name);
            }
        }
    }
}
