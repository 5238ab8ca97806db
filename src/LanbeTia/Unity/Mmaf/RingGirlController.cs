/*
 * Ring-girl fighter that shows the round number on its child Text board and takes its name from
 * its animator object's name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class RingGirlController : FighterController {
        private Text m_TxtBoard;

        protected override AnimatorType ForcedAnimator {
            get { return AnimatorType.RingGirl; }
        }

        public string RingGirlName { get; private set; }

        protected override void Awake() {
            base.Awake();

            m_TxtBoard = transform.GetComponentInChildren<Text>();

            // Takes the second underscore-separated part, lower-cased: Anim_Red_01 gives red; a
            // name without an underscore throws IndexOutOfRangeException.
            RingGirlName = m_Animator.name.Split('_')[1].ToLower();
        }

        public void SetBoardText(int round) {
            m_TxtBoard.text = round.ToString();
        }
    }
}
