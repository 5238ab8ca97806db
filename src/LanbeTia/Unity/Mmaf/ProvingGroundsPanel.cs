/*
 * A HUD panel that shows the user's proving progress. The bar is refreshed from the saved
 * ProvingProgress on every Show, and the fight button is passed on as LobbyFight.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    public class ProvingGroundsPanel : HudPanel
    {
        #region Variables

        public event Action LobbyFight = delegate { };

        ProvingGroundsBar m_Bar;
        #endregion

        #region Monobehaviours

        protected override void Awake()
        {
            base.Awake();

            m_Bar = GetComponentInChildren<ProvingGroundsBar>();
        }
        #endregion

        #region Public Methods

        public override void Show(TransitionDirection direction, Action callback)
        {
            base.Show(direction, callback);

            // The bar is filled as soon as the base transition starts, without waiting for it to
            // finish.
            m_Bar.Initialise(GameState.User.Leaderboard.ProvingProgress);
        }
        #endregion

        #region Callbacks

        public void OnBtnFight(Interaction eventData)
        {
            LobbyFight.AttemptInvoke();
        }
        #endregion
    }
}
