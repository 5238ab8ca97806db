/*
 * Fills one row of a training session overview, either as a standard icon, text and optional
 * number, or as a reward block showing the next belt. Awaken caches the child images and texts by
 * path, and it must run before either Initialise overload. The session overload picks one handler
 * per overview type through a switch. Each handler chooses a sprite and a key built as
 * "training-overview-" plus a suffix, and passes any value to the Localiser as a format argument.
 * The objective overload skips localisation and shows the objective's own summary next to a sprite
 * chosen by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class SessionObjectiveItem : ForceAwakeMono
    {
        /// <summary>
        /// Indexed by the index passed to the objective overload of Initialise.
        /// </summary>
        [SerializeField] private List<Sprite> m_ObjectiveSprites;
        [SerializeField] private BeltSprites m_BeltImages;
        [SerializeField] private Sprite m_InfoSprite;
        [SerializeField] private Sprite m_HealthSprite;
        [SerializeField] private Sprite m_StaminaSprite;
        [SerializeField] private Sprite m_TimeSprite;
        [SerializeField] private Sprite m_TurnSprite;

        private RectTransform m_RectStandard;
        private RectTransform m_RectReward;

        private Image m_ImgIconStandard;
        private Image m_ImgIconReward;

        private Text m_TxtStandard;
        private Text m_TxtReward;
        private Text m_TxtValue;

        protected override void Awaken()
        {
            m_RectStandard = transform.FindRect("Standard");
            m_RectReward = transform.FindRect("Reward");

            m_ImgIconStandard = m_RectStandard.FindComponent<Image>("ImgIcon");
            m_TxtStandard = m_RectStandard.FindComponent<Text>("Txt");
            m_TxtValue = m_RectStandard.FindComponent<Text>("TxtValue");

            m_ImgIconReward = m_RectReward.FindComponent<Image>("ImgIcon");
            m_TxtReward = m_RectReward.FindComponent<Text>("TxtSummary");
        }

        public void Initialise(TrainingSession session, SessionOverviewType type)
        {
            // Both overloads start from the standard section with the value text hidden; only the
            // health and stamina handlers show it again.
            ToggleReward(false);

            m_TxtValue.SetActive(false);

            // Overview types with no case in GetInitialiseHandler map to a null handler.
            GetInitialiseHandler(type).AttemptInvoke(session);
        }

        public void Initialise(TrainingObjective objective, int index)
        {
            ToggleReward(false);

            m_TxtValue.SetActive(false);

            SetText(m_ObjectiveSprites[index], objective.Summary);
        }

        private void InitialiseAsHealth(TrainingSession session)
        {
            var sparring = session as SparringSession;

            // Defaults to the fighter's total health. A sparring session whose PlayerHealth is
            // non-zero overrides it, so a stored 0 means the fighter's own value is used.
            int health = GameState.Fighter.State.TotalHealth;
            if (sparring != null && sparring.Info.PlayerHealth != 0)
            {
                health = sparring.Info.PlayerHealth;
            }
            m_TxtValue.SetActive(true);
            m_TxtValue.text = health.ToString("N0");

            // Gatekeeper sessions use the key training-overview-gatekeeper instead of
            // training-overview-health; the same health number fills both the value text and the
            // format argument.
            string suffix = session.IsGatekeeper ? "gatekeeper" : "health";
            LocaliseText(m_HealthSprite, GetLocaliseKey(suffix), health);
        }

        private void InitialiseAsStamina(TrainingSession session)
        {
            var sparring = session as SparringSession;

            int stamina = GameState.Fighter.State.TotalStamina;
            // Same rule as health: a non-zero PlayerMaxStamina from a sparring session replaces
            // the fighter's total stamina.
            if (sparring != null && sparring.Info.PlayerMaxStamina != 0)
            {
                stamina = sparring.Info.PlayerMaxStamina;
            }
            m_TxtValue.SetActive(true);
            m_TxtValue.text = stamina.ToString("N0");

            LocaliseText(m_StaminaSprite, GetLocaliseKey("stamina"), stamina);
        }

        private void InitialiseAsTurns(TrainingSession session)
        {
            // The session is read as a SparringSession with no fallback value, unlike the health
            // and stamina handlers.
            var sparring = session as SparringSession;
            if (!sparring.Info.IsInfiniteTurns)
            {
                // N0 gives a whole number with group separators, for example 1200 as "1,200" under
                // an English culture.
                string turns = sparring.Info.TurnCount.ToString("N0");
                LocaliseText(m_TurnSprite, GetLocaliseKey("turns"), turns);
            }
            else
            {
                // Infinite turns use their own key with no format argument.
                LocaliseText(m_TurnSprite, GetLocaliseKey("infinite"));
            }
        }

        private void InitialiseAsInfo(TrainingSession session)
        {
            var minigame = session as MinigameSession;
            // The minigame type's lowercase name becomes the key suffix, so each minigame type has
            // its own info text.
            string title = minigame.Type.EnumToLower();
            LocaliseText(m_InfoSprite, GetLocaliseKey(title));
        }

        private void InitialiseAsTime(TrainingSession session)
        {
            var minigame = session as MinigameSession;
            string time = minigame.TimerLength.ToString("N0");
            LocaliseText(m_TimeSprite, GetLocaliseKey("time"), time);
        }

        private void InitialiseAsReward(TrainingSession session)
        {
            ToggleReward(true);

            // The reward is the belt whose enum value is one above the session rank's belt, shown
            // with its image and localised name.
            var nextBelt = (DisciplineBelt)(session.Rank.Belt + 1);
            m_ImgIconReward.sprite = m_BeltImages.GetImage(nextBelt);
            m_TxtReward.text = nextBelt.ToLocalisedString();
        }

        private Action<TrainingSession> GetInitialiseHandler(SessionOverviewType type)
        {
            switch (type)
            {
                case SessionOverviewType.Health:
                    return InitialiseAsHealth;
                case SessionOverviewType.Stamina:
                    return InitialiseAsStamina;
                case SessionOverviewType.Turns:
                    return InitialiseAsTurns;
                case SessionOverviewType.Info:
                    return InitialiseAsInfo;
                case SessionOverviewType.Time:
                    return InitialiseAsTime;
                case SessionOverviewType.Reward:
                    return InitialiseAsReward;
                default:
                    return null;
            }
        }

        private void ToggleReward(bool state)
        {
            // Exactly one of the two sections is visible at a time.
            m_RectStandard.SetActive(!state);
            m_RectReward.SetActive(state);
        }

        private void LocaliseText(Sprite sprite, string key, params object[] args)
        {
            SetText(sprite, Singleton<Localiser>.Instance.Localise(key, args));
        }

        private void SetText(Sprite sprite, string text)
        {
            m_ImgIconStandard.sprite = sprite;
            m_TxtStandard.text = text;
        }

        private static string GetLocaliseKey(string suffix)
        {
            // For example the suffix "time" gives the key training-overview-time.
            return "training-overview-" + suffix;
        }
    }
}
