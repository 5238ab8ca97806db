/*
 * Shows one fighter's health, stamina, name, deck count and active buffs. Initialise binds a
 * Fighter, sets the bar maxima and draws the starting values. DealDamage, UpdateHealth and
 * UpdateStamina then animate the bars and tickers, and a low-health effect loops at or below 20
 * percent. UpdateEffects refreshes three buff icons and stacks the active ones. OnStaminaChanged
 * places a short-lived effect along the stamina bar at each whole-number change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatStatusPanel : MonoBehaviour
	{
        /// <summary>
        /// Percentage threshold, compared in UpdateHealth against the rounded-up health percent.
        /// </summary>
        private const int LowHealth = 20;

        [SerializeField] private UiEffect m_FxStamina;
        [SerializeField] private UiEffect m_FxHealth;
        [SerializeField] private UiEffect m_FxHealthLow;

        private WeaknessBuffIcon    m_BuffWeakness;
        private BuffIcon            m_BuffStamina;
        private BuffIcon            m_BuffHold;
        private ProgressMaxBar      m_StaminaBar;
        private ValueTicker         m_TxtStamina;
        private ProgressDrainBar    m_HealthBar;
        private ValueTicker         m_TxtHealth;
        private RectTransform       m_RectDeckCount;
        private RectTransform       m_RectVip;
        private RectTransform       m_RectUip;
        private List<Text>          m_TxtName;
        private Text                m_TxtDeckCount;
        private Fighter             m_Fighter;
        /// <summary>
        /// Last whole stamina value seen by OnStaminaChanged. It starts at 0.
        /// </summary>
        private int                 m_PreviousStamina;
        /// <summary>
        /// Set in Awake to the fill sprite's width divided by 15. SpawnStaminaFx multiplies it by a
        /// stamina count to place an effect.
        /// </summary>
        private float               m_StaminaWidth;

        /// <summary>
        /// Match locations where the account user's name is shown instead of the profile name.
        /// </summary>
        private static readonly List<GameLocation> OnlineLocations = new List<GameLocation>
        {
            GameLocation.Friend, 
            GameLocation.Ranked, 
            GameLocation.RankedQuick
        };

    #region Methods
        
        private void Awake()
        {
            // CachedComponents.
            var bStats      = transform.FindRect("Stats/Stamina");
            var bHealth     = transform.FindRect("Stats/Health");
            var pBuffs      = transform.FindRect("Buffs");

            // UI.
            m_StaminaBar    = bStats.FindComponent<ProgressMaxBar>("Bars");
            m_TxtStamina    = bStats.FindComponent<ValueTicker>("Txt");
            m_HealthBar     = bHealth.FindComponent<ProgressDrainBar>("Bars");
            m_TxtHealth     = bHealth.FindComponent<ValueTicker>("Txt");
            m_BuffWeakness  = pBuffs.FindComponent<WeaknessBuffIcon>("Weakness");
            m_BuffStamina   = pBuffs.FindComponent<BuffIcon>("Stamina");
            m_BuffHold      = pBuffs.FindComponent<BuffIcon>("Hold");
            
            m_RectVip       = transform.FindRect("Stats/Vip");
            m_RectUip       = transform.FindRect("Stats/Uip");
            m_TxtName       = new List<Text>
                              {
                                   m_RectVip.FindComponent<Text>("TxtName"), 
                                   m_RectUip.FindComponent<Text>("TxtName") 
                              };

            m_RectDeckCount = transform.FindRect("Deck");
            m_TxtDeckCount  = m_RectDeckCount.FindComponent<Text>("Txt");

            var image       = m_StaminaBar.Fill.GetComponentInChildren<Image>();
            m_StaminaWidth  = image.sprite.rect.width / 15f;
        }

        private void Start()
        {
            ToggleStaminaDifference(false);
        }

        public void Initialise(Fighter fighter)
        {
            m_Fighter = fighter;

            var user = m_Fighter.Profile.User;
            var loc  = CombatInfo.Instance.Match.Location;

            // The user name is used only in an online location with a user present. Both name
            // texts get the same string, so whichever block is visible shows it.
            if (OnlineLocations.Contains(loc) && user != null)
            {
                m_TxtName.ForEach(t => t.text = user.Name);
            }
            else
            {
                m_TxtName.ForEach(t => t.text = m_Fighter.Profile.Name);
            }

            m_HealthBar.SetMax(m_Fighter.MaxHealth);
            UpdateHealth(m_Fighter.Health, true);

            m_StaminaBar.IncreaseMaxTo(m_Fighter.MaxStamina);
            UpdateStamina(m_Fighter.Stamina);

            // The VIP name block shows only for a user flagged VIP, and the other block shows in
            // every other case.
            var isVip = user != null && user.IsVip;

            m_RectUip.SetActive(!isVip);
            m_RectVip.SetActive(isVip);
        }

        public void DealDamage(int damage)
        {
            // Zero or negative damage is ignored, leaving both the fighter and the bar unchanged.
            if (damage > 0)
            {
                m_Fighter.DealDamage(damage);
                UpdateHealth(m_Fighter.Health);
            }
        }

        public void BeginHealthDrain()
        {
            m_HealthBar.BeginDrain(m_Fighter.Health, 0.5f);
        }

        public void UpdateHealth(int  health,
                                 bool instant = false)
        {
            if (!instant)
            {
                // Animation time is 0.1 seconds per point of change. For example, going from 80 to
                // 65 takes 1.5 seconds.
                var h    = m_HealthBar.Value - health;
                var time = Mathf.Abs(h) * 0.1f;

                m_HealthBar.IncreaseTo(health, time);
            }
            else
            {
                // The instant path drains to the new health with zero time and then sets the bar
                // directly.
                m_HealthBar.BeginDrain(health, 0f);
                m_HealthBar.IncreaseTo(health);
            }

            // The percent is rounded up. For example, 19 of 100 gives 19 and loops the effect, 21
            // of 100 gives 21 and stops it, and 39 of 200 is 19.5, which rounds to 20 and loops.
            var fHealth  = (float)health / m_Fighter.MaxHealth;
            var iPercent = Mathf.CeilToInt(fHealth * 100);

            if (iPercent <= LowHealth)
            {
                m_FxHealthLow.Loop();
            }
            else
            {
                m_FxHealthLow.Stop();
            }

            m_TxtHealth.ChangeValue(health, instant);
        }

        public void UpdateStamina(int  stamina,
                                  bool instant = false)
        {
            if (!instant)
            {
                var h    = m_StaminaBar.Value - stamina;
                var time = Mathf.Abs(h) * 0.1f;

                m_StaminaBar.IncreaseTo(stamina, time);
            }
            else
            {
                m_StaminaBar.IncreaseTo(stamina);
            }

            m_TxtStamina.ChangeValue(stamina, instant);
        }

        public void ToggleDeckCount(bool state)
        {
            m_RectDeckCount.SetActive(state);
        }

        public void UpdateDeckCount(int cardsBurnt)
        {
            // Remaining cards are 40 minus those burnt, clamped to 0 through 40. For example, 45
            // burnt shows 0.
            var cards = MathsExtensions.Clamp(40 - cardsBurnt, 0, 40);
            m_TxtDeckCount.text = cards.ToString("N0");
        }

        public void UpdateEffects(ResultEffects effects)
        {
            var weaknesses = effects.GetWeaknesses();
            
            m_BuffWeakness.Initialise(weaknesses);
            m_BuffStamina.Initialise(effects.Stamina);
            m_BuffHold.Initialise(effects.Overload);

            // The order sets priority. Inactive icons are dropped, and the rest are placed at 60,
            // 0, then -60.
            var buffs = new List<BuffIcon>
            {
                m_BuffWeakness,
                m_BuffHold,
                m_BuffStamina,
            };

            buffs.RemoveAll(b => !b.IsActive);
            var pos = 60f;

            for (var i = 0; i < buffs.Count; i++)
            {
                buffs[i].SetPosition(pos);
                pos -= 60f;
            }
        }

        public void ToggleStaminaDifference(bool state)
        {
            // Hides both the hold and stamina buff icons.
            m_BuffHold.Hide();
            m_BuffStamina.Hide();
        }

        public void OnStaminaChanged(float value)
        {
            // Truncates to a whole number, so 7.6 becomes 7.
            var lock_value = (int)value;

            // Fires only when the whole value changes. For example, from previous 5, a value of
            // 6.2 gives 6, which is a rise, so the effect spawns at 5. From previous 5, a value of
            // 4.9 gives 4, so it spawns at 4. Either way it lands on the lower of the two numbers.
            if (m_PreviousStamina != lock_value)
            {
                var minus = lock_value < m_PreviousStamina;
                m_PreviousStamina = lock_value;
                
                if (!minus)
                {
                    // We'll need to skip the previous one.
                    lock_value--;
                }

                SpawnStaminaFx(lock_value);
            }
        }

        public void OnFighterLocked()
        {
            
        }

        private void OnLoadNewScreenshot(string fighterId)
        {
            
        }

        private void SpawnStaminaFx(int stamina)
        {
            var go = m_FxStamina.gameObject;
            var parent = m_FxStamina.transform.parent.ToRect();
            // Clones the template effect under its own parent and shifts it left by stamina times
            // m_StaminaWidth. It plays after the end of the frame, and the clone is destroyed when
            // the play completes.
            var fx = Utilities.Clone<UiEffect>(go, parent);

            fx.GetRect().SetAnchorPos(-stamina * m_StaminaWidth);

            fx.WaitForEndOfFrame(() =>
            {
                fx.Play(() =>
                {
                    Destroy(fx.gameObject);
                });
            });
        }

    #endregion
	}
}
