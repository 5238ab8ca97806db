/*
 * Changes the arena opening for the tutorial. Before the shared fight-start sequence begins, it
 * plays the rules camera and the intro music and shows two tutorial dialogs one after the other.
 * It also leaves "Cameraman 0" visible, which the base arena would hide.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialArenaCombatDirector : ArenaCombatDirector
    {
		protected override List<int> DisabledCameraMen { get { return new List<int> { 1, 2, 3 }; } }

        public TutorialArenaCombatDirector() { }
		
		public override void RefereeStart(System.Action callback)
		{
            // The event must be set before the dialog chain below, because each
            // TutorialManager.Event call opens the dialog from it.
            PrefabSingleton<TutorialManager>.Instance.SetEventFromId("tue25");
            PrefabSingleton<MusicMan>.Instance.FightIntro();
            MonoSingleton<CameraMan>.Instance.PlayPath("TutorialCombatRules", 0, 1, null);

            // show start tut
            CanvasSingleton<Dialogger>.Instance.CloseDialog(() =>
            {
                // show tut
                var dialog = PrefabSingleton<TutorialManager>.Instance.Event();
                // The second dialog opens only when the first closes. The fight begins only when
                // the second closes.
                dialog.Closed += () =>
                {
                    // show tut
                    var tutDialog = PrefabSingleton<TutorialManager>.Instance.Event();
                    tutDialog.Closed += () =>
                    {
                        MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
                    };
                };
            });
		}
    }
}
