/*
 * Plays a showcase animation of one body region on a shop fighter when an equipment product is
 * previewed. A static table maps each equipment layer to the shop states that show that region
 * (head, body, hands or legs). PlayAnimationFor picks one of those states and fires the Execute
 * trigger.
 */
using LanbeTia.Unity.Json;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class EquipmentFighterController : FighterController
    {
        #region Constants

        /// <summary>
        /// Shared by all instances and built once by the static constructor. Every layer maps to a
        /// single state except Hands, which maps to two.
        /// </summary>
        private static readonly Dictionary<EquipmentLayer, List<ShopFighterState>> StateMap;

#endregion

        #region Constructors

        static EquipmentFighterController()
        {
            StateMap = new Dictionary<EquipmentLayer, List<ShopFighterState>>
            {
                { EquipmentLayer.Hat, new List<ShopFighterState> { ShopFighterState.Head } },
                { EquipmentLayer.Hair, new List<ShopFighterState> { ShopFighterState.Head } },
                { EquipmentLayer.Face, new List<ShopFighterState> { ShopFighterState.Head } },
                { EquipmentLayer.Eyes, new List<ShopFighterState> { ShopFighterState.Head } },
                { EquipmentLayer.Beard, new List<ShopFighterState> { ShopFighterState.Head } },
                { EquipmentLayer.FaceAccessory, new List<ShopFighterState> { ShopFighterState.Head } },
                { EquipmentLayer.TorsoInner, new List<ShopFighterState> { ShopFighterState.Body } },
                { EquipmentLayer.TorsoMedium, new List<ShopFighterState> { ShopFighterState.Body } },
                { EquipmentLayer.TorsoOuter, new List<ShopFighterState> { ShopFighterState.Body } },
                { EquipmentLayer.Hands, new List<ShopFighterState> { ShopFighterState.Hands1, ShopFighterState.Hands2 } },
                { EquipmentLayer.LegInner, new List<ShopFighterState> { ShopFighterState.Legs } },
                { EquipmentLayer.LegOuter, new List<ShopFighterState> { ShopFighterState.Legs } },
                { EquipmentLayer.KneeSupports, new List<ShopFighterState> { ShopFighterState.Legs } },
                { EquipmentLayer.KneeArmour, new List<ShopFighterState> { ShopFighterState.Legs } },
                { EquipmentLayer.AnkleSupports, new List<ShopFighterState> { ShopFighterState.Legs } },
                { EquipmentLayer.AnkleArmour, new List<ShopFighterState> { ShopFighterState.Legs } },
                { EquipmentLayer.BodyTattoo, new List<ShopFighterState> { ShopFighterState.Body } },
                { EquipmentLayer.FaceTattoo, new List<ShopFighterState> { ShopFighterState.Head } }
            };
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Plays only from Custom_Idle so a showcase doesn't cut into another one. A layer missing
        /// from StateMap plays nothing.
        /// </summary>
        public void PlayAnimationFor(EquipmentProduct product)
        {
            List<ShopFighterState> states;
            // Layer 0 is the animator's base layer; both the state check and the lookup must pass
            // before anything is set.
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Custom_Idle") && StateMap.TryGetValue(product.Layer, out states))
            {
                // The state is set before Execute is triggered; for Hands either Hands1 or Hands2
                // may be picked.
                SetState((int)states.GetRandom());
                m_Animator.SetTrigger("Execute");
            }
        }

        #endregion
    }
}
