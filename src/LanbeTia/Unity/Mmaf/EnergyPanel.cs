/*
 * Runs the energy tab. It shows the refill price or a free label every frame, picks the video or
 * unavailable button on show, and names the next level that raises max energy. Its buttons raise
 * RefillEnergy with a cost or FreeEnergy, and the dialog handles those events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class EnergyPanel : HudPanel
    {
        /// <summary>
        /// Below this current energy, a user who has not yet used the one-time free refill gets it
        /// free; the label and the button use the same test.
        /// </summary>
        private const int FreeEnergyLimit = 2;
        public event Action<int> RefillEnergy = arg => { };
        public event Action FreeEnergy = () => { };

        [SerializeField]
        private UiEffect m_FxEnergy;

        /// <summary>
        /// One "full" button per side; both are shown only while energy is at max.
        /// </summary>
        private List<RectButton> m_BtnFull;
        private RectButton m_BtnUnavailable;
        private RectButton m_BtnFreeVideos;
        private RectButton m_BtnBuyEnergy;

        private Image m_ImgOverlay;
        private Text m_TxtEnergy;
        private Text m_TxtNext;

        protected override void Awake()
        {
            base.Awake();

            var rectLeft = m_Transform.FindRect("Left");
            var rectRight = m_Transform.FindRect("Right");

            var paAvailable = rectLeft.FindRect("Buttons");
            var paFull = rectRight.FindRect("Buttons");

            m_BtnUnavailable = paAvailable.FindComponent<RectButton>("BtnUnavailable");
            m_BtnFreeVideos = paAvailable.FindComponent<RectButton>("BtnFree");
            m_BtnBuyEnergy = paFull.FindComponent<RectButton>("BtnCost");

            m_BtnFull = new List<RectButton>
            {
                paFull.FindComponent<RectButton>("BtnFull"),
                paAvailable.FindComponent<RectButton>("BtnFull")
            };

            m_ImgOverlay = rectLeft.FindComponent<Image>("ImgOverlay");
            m_TxtEnergy = m_BtnBuyEnergy.transform.FindComponent<Text>("TxtCost");
            m_TxtNext = rectRight.FindComponent<Text>("Txt");
        }

        /// <summary>
        /// The video button and the unavailable button plus overlay are mutually exclusive, and the
        /// choice is made only when the panel is shown, not each frame.
        /// </summary>
        public override void Show(TransitionDirection direction, Action callback)
        {
            base.Show(direction, callback);

            var hasVideoAvailable = IsVideoAvailable();

            m_BtnUnavailable.SetActive(!hasVideoAvailable);
            m_BtnFreeVideos.SetActive(hasVideoAvailable);
            m_ImgOverlay.SetActive(!hasVideoAvailable);

            // A positive level fills the "next" text with that level; the -1 sentinel switches to
            // the max text.
            var nextLevel = GetNextEnergyUpgradeLevel();
            if (nextLevel > 0)
            {
                m_TxtNext.LocaliseText("dialog-currency-energy-next", nextLevel);
            }
            else
            {
                m_TxtNext.LocaliseText("dialog-currency-energy-max");
            }
            m_TxtNext.ToUpper();
        }

        /// <summary>
        /// Runs every frame, so the buttons and the price follow energy changes made elsewhere. For
        /// example, with 1 energy and the free refill unused, the label reads FREE.
        /// </summary>
        private void Update()
        {
            var energy = GameState.Fighter.Energy;
            m_BtnFull.ForEach(btn => btn.SetActive(energy.IsMax));
            m_BtnBuyEnergy.SetActive(!energy.IsMax);

            bool hasFreeEnergy = GameState.User.FirstTime.Has(FirstTime.FreeEnergy);
            if (hasFreeEnergy || energy.Current >= FreeEnergyLimit)
            {
                m_TxtEnergy.text = GetCurrentEnergyCost().ToString("N0");
            }
            else
            {
                m_TxtEnergy.text = "FREE";
                m_TxtEnergy.ToUpper();
            }
        }

        public void PlayFxEnergy()
        {
            m_FxEnergy.Play();
        }

        public void OnBtnFreeEnergy(Interaction eventData)
        {
            FreeEnergy();
        }

        /// <summary>
        /// The free path raises a zero-cost refill and then marks the free refill as used, so later
        /// presses always charge.
        /// </summary>
        public void OnBtnEnergy(Interaction eventData)
        {
            bool hasFreeEnergy = GameState.User.FirstTime.Has(FirstTime.FreeEnergy);

            // The free-refill threshold here is the same FreeEnergyLimit used for the label in
            // Update.
            if (hasFreeEnergy || GameState.Fighter.Energy.Current >= FreeEnergyLimit) 
            {
                RefillEnergy(GetCurrentEnergyCost());
            }
            else
            {
                RefillEnergy(0);
                GameState.User.FirstTime.Finish(FirstTime.FreeEnergy);
            }
        }

        /// <summary>
        /// The price scales with missing energy. With Max 10 and Current 4, the cost is 6 ×
        /// Config.EC, and it is 0 at max.
        /// </summary>
        private int GetCurrentEnergyCost()
        {
            var state = GameState.Fighter.Energy;
            var diff = state.Max - state.Current;

            return diff * Config.EC;
        }

        /// <summary>
        /// Checks levels from one above the current level up to, but not including, MaxLevel, and
        /// returns the first level that rewards more max energy. For example, at level 5, with the
        /// first such reward at 8, it returns 8; otherwise it returns -1.
        /// </summary>
        private static int GetNextEnergyUpgradeLevel()
        {
            int level = GameState.Fighter.State.Level;

            var max = Singleton<Data>.Instance.Fighter.MaxLevel;
            for (int i = level + 1; i < max; i++)
            {
                var data = Singleton<Data>.Instance.Fighter.GetLevelInfo(i);
                if (data.Rewards.Exists(r => r.Type == RewardType.MaxEnergy))
                {
                    return data.Level;
                }
            }

            return -1;
        }

        private static bool IsVideoAvailable()
        {
            // The video ads service has to be both enabled and have a video ready.
            var isAvailable = DependantSingleton<VideoAds>.Instance.HasVideoAvailable();
            var isEnabled = DependantSingleton<VideoAds>.Instance.Enabled;

            return isEnabled && isAvailable;
        }
    }
}
