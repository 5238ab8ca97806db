/*
 * Fighter that starts a training-versus animation by firing the Begin trigger and setting State,
 * doing nothing without an animator or while inactive.
 */
namespace LanbeTia.Unity.Mmaf {
    public class TrainingVersusFighterController : FighterController {
        public void Begin(int value) {
            if (m_Animator != null && isActiveAndEnabled) {
                m_Animator.SetTrigger("Begin");
                m_Animator.SetInteger("State", value);
            }
        }
    }
}
