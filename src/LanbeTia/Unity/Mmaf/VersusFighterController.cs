/*
 * Versus-screen fighter whose Begin sets the animator state to the given type through SetState.
 */
namespace LanbeTia.Unity.Mmaf {
    public class VersusFighterController : FighterController {
        protected override AnimatorType ForcedAnimator {
            get { return AnimatorType.VersusScreen; }
        }

        public void Begin(int type) {
            SetState(type);
        }
    }
}
