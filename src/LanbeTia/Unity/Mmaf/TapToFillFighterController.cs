/*
 * Minigame fighter whose only change is replacing the success state in Awake with a
 * MinigameObjectState built from 1 and 2.
 */
namespace LanbeTia.Unity.Mmaf {
    public class TapToFillFighterController : MinigameFighterController {
        protected override void Awake() {
            base.Awake();

            m_Success = new MinigameObjectState(1, 2);
        }
    }
}
