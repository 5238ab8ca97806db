/*
 * Arena combat director for the tutorial fight. Commentary is silenced, camera men 1 to 3 are
 * disabled, and the referee start plays a scripted camera path before the fight-start animation
 * and its callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialCombatDirector : ArenaCombatDirector
    {
        public TutorialCombatDirector()
        {
        }

        public override void Commentary(CommType type, object obj)
        {
        }

        protected override List<int> DisabledCameraMen
        {
            get
            {
                // A new list is built on every read.
                return new List<int>() { 1, 2, 3 };
            }
        }

        public override void RefereeStart(System.Action callback)
        {
            PrefabSingleton<Dialogger>.Instance.CloseDialog();

            var path = MonoSingleton<SceneController>.Instance.Environment.GetPath("TutorialCombatRules");

            path.RegisterEvent("CloseDialog", delegate // Close the dialog early
            {
                PrefabSingleton<Dialogger>.Instance.CloseDialog();
            });

            // The fight-start coroutine, and with it the caller's callback, runs only once this
            // camera path finishes.
            MonoSingleton<CameraMan>.Instance.PlayPath("TutorialCombatRules", 0.0f, 1.0f, delegate
            {
                MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
            });

            PrefabSingleton<MusicMan>.Instance.FightIntro();
            PrefabSingleton<AmbianceManager>.Instance.FightIntro();

            PrefabSingleton<Dialogger>.Instance.DestroyDialog();

            // Advances the tutorial event index before requesting the tutorial event dialog.
            GameState.User.Tutorial.UpdateEventIndex();
            PrefabSingleton<Dialogger>.Instance.TutorialEvent(null, null, null, false);
        }
    }
}
