/*
 * Shows the versus screen for a friend match and then moves on to combat. The continue button is
 * hidden at start. Show builds a two-count Task that is incremented by both the base panel
 * transition and the opponent setup; its action reveals the fighters, then turns continue back on,
 * runs the caller's callback and schedules OnGoToCombat four seconds later. Before the base class
 * takes over combat, the arena comes from the current challenge if there is one, or else it is
 * randomised.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using UnityEngine;

    public class FriendVersusPanel : VersusPanel
    {
        // --> VersusPanel

        protected override bool ShowVitals => false;

        protected override void Start()
        {
            base.Start();
            // Continue stays hidden until the fighter reveal inside Show finishes.
            m_BtnContinue.Toggle(false);
        }

        public override void Show(TransitionDirection direction, Action callback)
        {
            // The count of 2 matches the two Increment callbacks handed to base.Show and
            // SetOpponent below, so the reveal waits on both, in whichever order they report.
            var task = new Task(2, () =>
            {
                m_FighterPanel.ShowFighters(() =>
                {
                    m_BtnContinue.Toggle(true);
                    callback.AttemptInvoke();
                    // Combat starts on its own four seconds after the reveal.
                    this.WaitFor(4f, OnGoToCombat);
                });
            });

            base.Show(direction, task.Increment);
            SetOpponent(Singleton<CombatInfo>.Instance.Match.Opponent.Profile, task.Increment);
        }

        protected override void OnGoToCombat()
        {
            if (MonoSingleton<Kimura>.Instance.Challenge != null)
            {
                // The arena is set before base.OnGoToCombat so it is in place when the base class
                // starts combat.
                Singleton<CombatInfo>.Instance.ArenaType = MonoSingleton<Kimura>.Instance.Challenge.GetArenaType();
            }
            else
            {
                Singleton<CombatInfo>.Instance.RandomiseArena();
            }
            base.OnGoToCombat();
        }
        // <-- VersusPanel
    }
}
