using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Experience bar that fills level by level, raising LevelUp at each level and waiting for its
	/// handler before going on.
	/// </summary>
	public class PlayerExpBar : MonoBehaviour, IExpBar
	{
		/// <summary>
		/// Handlers must invoke the action they receive, or the animation and its final callback
		/// never continue.
		/// </summary>
		public event Action<Action> LevelUp = delegate { };

		[SerializeField] private Sprite m_HealthIcon;
		[SerializeField] private Sprite m_StaminaIcon;
        private ProgressBar m_ExpBar;
		private RectTransform m_RectMain;
		private RectTransform m_RectMax;
		private RectTransform m_Reward;
		private Image m_ImgReward;
		private Text m_TxtReward;
		private Text m_TxtPrevLvl;
		private Text m_TxtNextLvl;
		private Text m_TxtExp;
		private FighterState m_State;
		private FighterLevel m_Level;

		/// <summary>
		/// The player's current accumulated exp
		/// </summary>
		public int Exp { get { return m_State.Exp; } }

		private void Awake()
		{
			// Load components
			m_ExpBar = GetComponentInChildren<ProgressBar>();
            m_ExpBar.UpdatedValue += OnUpdatedExp;

            m_RectMax = transform.FindRect("MaxLevel");

			// Load UI Objects
			m_RectMain = transform.FindRect("Main");
			m_Reward = m_RectMain.FindRect("Reward");
			m_ImgReward = m_Reward.FindComponent<Image>("ImgIcon");
			m_TxtReward = m_Reward.FindComponent<Text>("Txt");
			m_TxtPrevLvl = m_RectMain.FindComponent<Text>("Level/TxtPrev");
			m_TxtNextLvl = m_RectMain.FindComponent<Text>("Level/TxtNext");
			m_TxtExp = m_RectMain.FindComponent<Text>("Exp/Txt");

			// Create a new fighter state and force current level
			m_State = new FighterState();
			m_State.ForceLevel(GameState.Fighter.State.Level);

			// Forcibly exp
			m_State.AddExp(GameState.Fighter.State.Exp);

			// Setup default level info
			UpdateLevelInfo();
		}

		public void AwardExpToFighter(int exp)
		{
            // Always grab a fresh reference
            m_State = GameState.Fighter.State;
            UpdateLevelInfo();

			// If the level still exists,
			if (m_Level != null)
			{
				// Add exp,
				m_State.AddExp(exp);

				// Refresh level
				UpdateLevelInfo();
			}
		}

		public void Refresh()
		{
			// Toggle UI
			m_RectMain.SetActive(m_Level != null);
			m_RectMax.SetActive(m_Level == null);

			// If the max level hasn't been reached,
			if (m_Level != null)
			{
				// Configure UI: level
				m_TxtNextLvl.text = (m_State.Level + 1).ToString(2);
				m_TxtPrevLvl.text = m_State.Level.ToString(2);

				// Configure UI: exp bar
				m_ExpBar.SetMax(m_Level.Exp);
                m_ExpBar.IncreaseTo(m_State.Exp, 0f, 0f, null);

				// Init reward types that matter
				List<RewardType> rewardTypes = new List<RewardType>()
				{
					RewardType.MaxHealth,
					RewardType.MaxStamina
				};

				// Init reward: if any such rewards exist (ignoring others)
				Reward reward = m_Level.Rewards.Find(r => rewardTypes.Contains(r.Type));

				// Toggle reward UI
				m_Reward.SetActive(reward != null);

				// If one exists,
				if (reward != null)
				{
					// Apply icon
					m_ImgReward.sprite = GetRewardIcon(reward);

					// Apply localised text
					string key = "reward-" + reward.Type.ToString().ToLower();
					m_TxtReward.LocaliseText(key, reward.GetInt());
				}
			}
		}

		/// <summary>
		/// Fills up to at most the next level threshold per pass, then recurses with the overflow
		/// after a level-up.
		/// </summary>
		public void AnimateExp(int exp, Action callback)
		{
			// If there is no info,
			if (m_Level == null)
			{
				// Stop here
				callback.AttemptInvoke();
				return;
			}

			// Init default 'extra' (i.e. you havn't leveled)
            int extra = -1;

			// Init added exp
			int added = m_State.Exp + exp;

			// If you have hit a level,
			if (added >= m_Level.Exp)
			{
				// Collect the overflow and modify incoming exp
				extra = (added - m_Level.Exp);
				exp -= extra;
			}

			// Apply exp (which may have been modified due to levelling up)
			m_State.AddExp(exp);

			// Only if exp is being earnt
			if (exp > 0) { PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Xp); }

			// Animate exp
			m_ExpBar.IncreaseBy(exp, 1f, 0f, () =>
			{
                // Stop exp counter
                PrefabSingleton<SFXManager>.Instance.StopXpCounter();

                // If overflow exists,
                if (extra >= 0)
				{
					// Trigger lvl up
					PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Level);
					LevelUp.Invoke(() =>
					{
						// Refresh level data
						UpdateLevelInfo();
						Refresh();

						// Animate more of the overflow
						AnimateExp(extra, callback);
					});
				}

				// Otherwise, we've nailed the exp,
				else { callback.AttemptInvoke(); }
			});
		}

		public void StopAnimating()
		{
            PrefabSingleton<SFXManager>.Instance.StopXpCounter();
			m_ExpBar.StopAllTweens();
		}

		/// <summary>
		/// Looks up the next level; null once the fighter is at max level.
		/// </summary>
		private void UpdateLevelInfo()
		{
			// Get next info
			m_Level = Singleton<Data>.Instance.Fighter.GetLevelInfo(m_State.Level + 1);
		}

		private Sprite GetRewardIcon(Reward reward)
		{
			switch (reward.Type)
			{
				case RewardType.MaxHealth: return m_HealthIcon;
				case RewardType.MaxStamina: return m_StaminaIcon;
				default: return null;
			}
		}

		private void OnUpdatedExp(float exp)
		{
			// Sanity check: if the next
			if (m_Level != null)
			{
				// Update UI
				m_TxtExp.text = exp.ToString("N0") + " / " + m_Level.Exp.ToString("N0");
			}

			// Otherwise, update UI for maxed
			else { m_TxtExp.text = "Max Level!"; }
		}
	}
}
