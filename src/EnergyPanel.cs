/*
 * HUD panel showing the energy refill button, its hard-currency price and the next level that
 * raises maximum energy. Show searches the level data for that upgrade. Update re-picks the full
 * or buy button and the price label every frame. OnBtnEnergy raises RefillEnergy with the price,
 * or with zero for a one-time free refill, and leaves the purchase itself to the event's
 * subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnergyPanel : HudPanel
{
    [SerializeField] private UiEffect m_FxEnergy;

    #region Private
    private RectButton m_BtnFull;
    private RectButton m_BtnBuy;

    private Text m_TxtEnergy;
    private Text m_TxtNext;
    #endregion

    /// <summary>
    /// The empty delegate default lets Invoke run with no subscribers.
    /// </summary>
    public event Action<int> RefillEnergy = delegate { };

    protected override void Awake()
    {
        base.Awake();

        RectTransform buttons = m_Transform.FindRect("Buttons");
        m_BtnFull = buttons.FindComponent<RectButton>("BtnFull");
        m_BtnBuy = buttons.FindComponent<RectButton>("BtnCost");

        m_TxtEnergy = m_BtnBuy.transform.FindComponent<Text>("TxtCost");
        m_TxtNext = m_Transform.FindComponent<Text>("TxtNextUpgrade");
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
        // Show player the next upgrade.
        base.Show(direction, callback);

        // Stays -1 when no later level grants more energy, which hides the label.
        int upgradeTo = -1;

        int currentLevel = GameState.Fighter.State.Level;
        int maxLevel = Singleton<Data>.Instance.Fighter.MaxLevel;

        // Checks levels above the current one and below maxLevel, stopping at the first that
        // grants MaxEnergy. For example, at level 4, if level 7 is the first such level, the label
        // shows 7.
        for (int i = currentLevel + 1; i < maxLevel; i++)
        {
            FighterLevel levelInfo = Singleton<Data>.Instance.Fighter.GetLevelInfo(i);

            if (levelInfo.Rewards.Exists(r => r.Type == RewardType.MaxEnergy))
            {
                upgradeTo = levelInfo.Level;
                break;
            }
        }

        if (upgradeTo > 0)
        {
            m_TxtNext.LocaliseText("dialog-currency-energy-next", upgradeTo);
        }

        m_TxtNext.SetActive(upgradeTo > 0);
    }

    private void Update()
    {
        bool isEnergyMax = GameState.Fighter.Energy.IsMax();

        m_BtnFull.SetActive(isEnergyMax);
        m_BtnBuy.SetActive(!isEnergyMax);

        bool hadFree = GameState.User.FirstTime.HadFreeEnergy;
        // Shows FREE only while the free refill is unused and energy is 3 or less; otherwise it
        // shows the full price.
        if (hadFree || GameState.Fighter.Energy.Current > 3)
        {
            m_TxtEnergy.text = GetCurrentEnergyCost().ToString("N0");
        }
        else
        {
            m_TxtEnergy.text = "FREE";
            m_TxtEnergy.ToUpper();
        }
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        base.Transition(type, direction, callback);

        // Entering shows both buttons and exiting hides both; after entry, the next Update leaves
        // only the button that matches the energy level.
        bool state = type == TransitionType.Enter;

        m_BtnFull.SetActive(state);
        m_BtnBuy.SetActive(state);
    }

    /// <summary>
    /// Called at the critical point in the buy energy animation.
    /// </summary>
    public void PlayFxEnergy()
    {
        m_FxEnergy.Play();
    }

    public void OnBtnEnergy(Interaction eventData)
    {
        // Automatically give a free energy.
        bool hadFree = GameState.User.FirstTime.HadFreeEnergy;
        if (hadFree || GameState.Fighter.Energy.Current > 3)
        {
            RefillEnergy.Invoke(GetCurrentEnergyCost());
        }
        else
        {
            RefillEnergy.Invoke(0);
            // Marks the free refill as used, so later presses pay the full price.
            GameState.User.FirstTime.FinishFreeEnergy();
        }
    }

    /// <summary>
    /// The amount of hard currency a user will pay for full energy.
    /// </summary>
    /// <returns></returns>
    private int GetCurrentEnergyCost()
    {
        CurrencyState energy = GameState.Fighter.Energy;
        int diffFromMax = energy.Max - energy.Current;
        // Costs two hard currency per missing energy point; for example, max 20 with current 5
        // costs 30.
        return diffFromMax * 2;
    }
}
