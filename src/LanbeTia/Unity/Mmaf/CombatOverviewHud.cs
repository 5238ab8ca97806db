/*
 * Plays the pre-fight intro and then hands over to the combat HUD. ShowIntro starts the voice
 * intro and a chain of camera paths and panel animations, and a two-count Task gathers the end of
 * the voice line and the end of the HideTwitter animation before EndScreen runs. EndScreen halts
 * the camera, voice, music and animations and switches to CombatHud, and the skip button reaches
 * the same point early.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatOverviewHud : HudController
    {
        private RectButton m_BtnSkip;

        protected override bool AllowToast
        {
            get { return false; }
        }

        protected override bool HandleServerMessages
        {
            get { return false; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_BtnSkip = transform.FindComponent<RectButton>("BtnSkip");
        }

        public override void BeginHud()
        {
            base.BeginHud();

            BeginScreen(callback: ShowIntro);
        }

        void ShowIntro()
        {
            // Both Increment calls must arrive before EndScreen runs: one from the voice intro
            // finishing and one from the HideTwitter animation finishing, whichever comes last.
            Task task = new Task(2, EndScreen);
            PrefabSingleton<VoiceManager>.Instance.CageIntro(task.Increment);

            // Each camera path starts from the callback of the one before it, so the order is
            // IntroCagePan, then Commentators, then CombatRules.
            MonoSingleton<CameraMan>.Instance.PlayPath("IntroCagePan", callback: () =>
            {
                m_Animation.Play("ShowTwitter");
                MonoSingleton<CameraMan>.Instance.PlayPath("Commentators", callback: () =>
                {
                    // HideTwitter starts three seconds after the Commentators path ends, while
                    // CombatRules plays.
                    this.WaitFor(3, () => m_Animation.Play("HideTwitter", task.Increment));
                    MonoSingleton<CameraMan>.Instance.PlayPath("CombatRules");
                });
            });
        }

        void EndScreen()
        {
            // StopAllCoroutines halts coroutines started on this HUD before the rest of the
            // teardown.
            StopAllCoroutines();
            m_BtnSkip.ToggleInteractable(false);
            MonoSingleton<CameraMan>.Instance.Stop();
            PrefabSingleton<VoiceManager>.Instance.StopAllCoroutines();
            PrefabSingleton<VoiceManager>.Instance.CleanUp();
            PrefabSingleton<MusicMan>.Instance.StopAllMusic();
            m_Animation.StopAnimations();
            ToScreen<CombatHud>(false);
        }

        public void OnBtnSkip(Interaction eventData)
        {
            // The button is disabled first so a second tap cannot repeat the skip, and the flag is
            // set on the shared CombatInfo before the screen ends.
            m_BtnSkip.ToggleInteractable(false);
            Singleton<CombatInfo>.Instance.SkipBruce = true;
            EndScreen();
        }


    }
}
