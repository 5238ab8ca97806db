/*
 * Preset-selection fighter that always uses the FighterPresetIdle controller and shows selection
 * through a Selected animator flag plus the FxCharacterPreset effect.
 */
using UnityEngine;

using AnimatorParam = UnityEngine.AnimatorControllerParameterType;

namespace LanbeTia.Unity.Mmaf
{
    public class PresetFighterController : FighterController
    {
        protected override AnimatorType ForcedAnimator { get { return AnimatorType.FighterPresetIdle; } }

        private UiEffect m_FxSelected;

        protected override void Awake()
        {
            base.Awake();
            // The Effects child must hold an effect with this name, or the indexer throws
            // KeyNotFoundException during Awake.
            m_FxSelected = m_Fx["FxCharacterPreset"];
        }

        private void OnEnable()
        {
            // On re-enable the default state is applied only once a controller is loaded.
            if (m_Animator != null
                && m_Animator.runtimeAnimatorController != null)
            {
                m_Animator.SetInteger("State", m_DefaultState);
            }
        }

        public void ToggleSelected(bool state)
        {
            if (m_Animator != null)
            {
                m_Animator.SetBool("Selected", state);
            }

            if (state)
            {
                m_FxSelected.Play();
            }
            else
            {
                m_FxSelected.Stop();
            }
        }
    }
}
