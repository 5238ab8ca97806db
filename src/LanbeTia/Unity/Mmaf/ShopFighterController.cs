/*
 * Shop fighter that previews equipment by playing a body-part animation for the item's layer, then
 * returns to idling. PlayAnimationFor cancels any running preview and starts a new one, which
 * waits until the fighter is loaded, sets the animator's preview flag and type, clears the flag a
 * frame later and begins idling after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ShopFighterController : IdleFighterController {
        /// <summary>
        /// Animation type per layer: 4 for head items, 1 for torso and arm items, 3 for hands, 2
        /// for legs, ankles, feet and body tattoos. A layer missing here makes Preview throw
        /// KeyNotFoundException.
        /// </summary>
        protected static readonly Dictionary<EquipmentLayer, int> LayerAnimationMap = new Dictionary<EquipmentLayer, int> {
            //Head
            { EquipmentLayer.Hat,            4 },
            { EquipmentLayer.Hair,           4 }, 
            { EquipmentLayer.Face,           4 }, 
            { EquipmentLayer.Eyes,           4 }, 
            { EquipmentLayer.Beard,          4 }, 
            { EquipmentLayer.FaceAccessory,  4 },
            { EquipmentLayer.FaceTattoo,     4 },
            { EquipmentLayer.MouthGuard,     4 }, 
            { EquipmentLayer.Glasses,        4 }, 

            //Torso
            { EquipmentLayer.TorsoInner,     1 }, 
            { EquipmentLayer.TorsoMedium,    1 }, 
            { EquipmentLayer.TorsoOuter,     1 }, 
            { EquipmentLayer.BodyTattoo,     2 }, 
            { EquipmentLayer.ArmAccessory,   1 },

            //Hands
            { EquipmentLayer.Hands,          3 },

            //Legs
            { EquipmentLayer.LegInner,       2 },
            { EquipmentLayer.LegOuter,       2 },
            { EquipmentLayer.KneeSupports,   2 },
            { EquipmentLayer.KneeArmour,     2 },

            //Ankles
            { EquipmentLayer.AnkleSupports,  2 }, 
            { EquipmentLayer.AnkleArmour,    2 },

            //Feet
            { EquipmentLayer.Feet,           2 }
        };

        protected override List<int> Types {
            get { return new List<int> { 1, 2, 3, 4, 5 }; }
        }

        protected override AnimatorType ForcedAnimator {
            get { return AnimatorType.ShopIdle; }
        }

        public void PlayAnimationFor(EquippableVariant variant) {
            // Stopping every coroutine on this behaviour first means only the newest preview can
            // still be waiting to play.
            StopAllCoroutines();

            StartCoroutine(Preview(variant));
        }

        private IEnumerator Preview(EquippableVariant variant) {
            // Waits at least one frame, then until Loaded is true.
            yield return null;

            while (!Loaded) {
                yield return null;
            }

            // An entry without equipment plays nothing and leaves the fighter as it is.
            if (variant.Equipment != null) {
                var type = LayerAnimationMap[variant.Layer];

                m_Animator.ResetTrigger("idle");
                m_Animator.SetBool("preview", true);
                m_Animator.SetInteger("type", type);

                // Preview is cleared again on the next frame through ResetAnimation, and idling
                // resumes after 3 seconds.
                this.WaitForFrame(ResetAnimation);
                this.WaitFor(3, BeginIdling);
            }
        }

        public override void ResetAnimation() {
            base.ResetAnimation();

            m_Animator.SetBool("preview", false);
        }
    }
}
