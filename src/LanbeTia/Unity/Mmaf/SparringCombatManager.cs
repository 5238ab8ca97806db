/*
 * Runs a sparring training fight on top of the PvE flow and fixes the attack roles for offence and
 * defence drills. Initialise reads the SparringSession from TrainingInfo and limits both AIs'
 * draws to the training discipline. For Offence the player always attacks and for Defence the
 * opponent always does, with no turn swapping; other session types use the base coin flip and turn
 * flips.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using System;

    public class SparringCombatManager : PvECombatManager
    {
        /// <summary>
        /// Set in Initialise after base setup; FlipCoin and FlipTurns read its Type, so both depend
        /// on Initialise having run.
        /// </summary>
        private SparringSession m_Session;

        public override void Initialise(CombatFighterManager controller)
        {
            base.Initialise(controller);

            m_Session = Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>();

            m_PlayerAi.SetDrawDiscipline(Singleton<TrainingInfo>.Instance.Discipline.Type);
            m_OpponentAi.SetDrawDiscipline(Singleton<TrainingInfo>.Instance.Discipline.Type);
            StartRound();
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void StartRound()
        {
            m_Director.ToggleDisableableObjects(false);
            m_Hud.ToggleSkills(false);
            m_Match.ClearFighterEffects();
            ClearStaminaEffects();
            m_Controller.ResetFighterPositions(m_PlayerAi.Position, m_OpponentAi.Position);
            m_Match.NextRound();

            FlipCoin(StartTurn);
        }
        //------------------------------------------------------------------------------------------------------------------------------
        protected override void FlipCoin(Action callback)
        {
            // Non-drill sessions fall back to the random coin flip.
            if (m_Session.Type != SparringType.Offence && m_Session.Type != SparringType.Defence)
            {
                base.FlipCoin(callback);
            }
            else
            {
                if (m_Session.Type == SparringType.Offence)
                {
                    LeftAttack();
                }
                else if (m_Session.Type == SparringType.Defence)
                {
                    RightAttack();
                }
                // ShowCoinStatus gets an empty delegate instead of null.
                if (callback == null) { callback = delegate { }; }
                m_Hud.ShowCoinStatus(m_PlayerAi.State, m_OpponentAi.State, callback);
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        protected override void FlipTurns()
        {
            // Offence and Defence skip turn flipping, so the roles never swap.
            if (m_Session.Type != SparringType.Offence && m_Session.Type != SparringType.Defence)
            {
                base.FlipTurns();
            }
        }
        protected override void LeaveCombat()
        {
            base.LeaveCombat();
            // Deactivates the fighter controller after the base leave has run.
            m_Controller.SetActive(false);
        }
    }
}
