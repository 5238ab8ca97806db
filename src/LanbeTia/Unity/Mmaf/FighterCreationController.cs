/*
 * Adds equipment-layer previews and arm crossing to the creation screen's fighter, and always uses
 * the FighterCreationIdle controller. Each entry point stops running coroutines first. It then
 * starts one that waits for Loaded before setting the idle, type and preview parameters, so only
 * the latest request drives the animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AnimatorParam = UnityEngine.AnimatorControllerParameterType;

namespace LanbeTia.Unity.Mmaf
{
    public class FighterCreationController : ShopFighterController
    {
        protected override List<int> Types { get { return new List<int> { 1, 2, 3, 4, 5 }; } }
        protected override AnimatorType ForcedAnimator { get { return AnimatorType.FighterCreationIdle; } }

        public void PlayAnimationFor(EquipmentLayer layer)
        {
            if (layer != EquipmentLayer.None)
            {
                StopAllCoroutines();
                StartCoroutine(Preview(layer));
            }
        }

        private IEnumerator Preview(EquipmentLayer layer)
        {
            // Always yields one frame before checking Loaded, so parameters are never set in the
            // same frame as the call.
            yield return null;

            while (!Loaded)
            {
                yield return null;
            }

            var type = LayerAnimationMap[layer];

            m_Animator.SetBool("idle", false);
            m_Animator.SetInteger("type", type);
            m_Animator.SetBool("preview", true);

            // ResetAnimation runs one frame after the preview is triggered, and idling restarts
            // three seconds later.
            this.WaitForFrame(ResetAnimation);
            this.WaitFor(3f, BeginIdling);
        }

        public override void ResetAnimation()
        {
            if (m_Animator != null)
            {
                // While the crossed-arms loop is playing, a reset plays the uncross animation
                // (type 101) instead of returning to the default state.
                if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Arms_Left_Loop"))
                {
                    UncrossArms();
                }
                else
                {
                    base.ResetAnimation();
                }
            }
        }

        public void CrossArms()
        {
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(PlayAnim(100));
            }
        }

        public void UncrossArms()
        {
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(PlayAnim(101));
            }
        }

        private IEnumerator PlayAnim(int type)
        {
            while (!Loaded)
            {
                yield return null;
            }

            m_Animator.SetBool("preview", true);
            m_Animator.SetInteger("type", type);
            m_Animator.SetBool("idle", false);

            // Only crossing clears the preview flag at end of frame; uncrossing leaves it set.
            if (type == 100)
            {
                this.WaitForEndOfFrame(() => m_Animator.SetBool("preview", false));
            }
        }
    }
}
