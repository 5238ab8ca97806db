/*
 * Shop fighter that plays a preview animation for the equipment layer of a browsed variant, then
 * returns to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopFighterController : IdleFighterController
{
  protected override AnimatorType ForcedAnimator
  {
    get { return AnimatorType.ShopIdle; }
  }
  /// <summary>
  /// Value becomes the animator's "type" integer: 4 head and face, 1 torso and arm accessory, 3
  /// hands, 2 legs and body tattoo; an unlisted layer throws on lookup.
  /// </summary>
  protected static readonly Dictionary<EquipmentLayer, int> LayerAnimationMap = new Dictionary<EquipmentLayer, int>()
  {
    {EquipmentLayer.Hat, 4},
    {EquipmentLayer.Hair, 4},
    {EquipmentLayer.Face, 4},
    {EquipmentLayer.Eyes, 4},
    {EquipmentLayer.Beard, 4},
    {EquipmentLayer.FaceAccessory, 4},

    {EquipmentLayer.TorsoInner, 1},
    {EquipmentLayer.TorsoMedium, 1},
    {EquipmentLayer.TorsoOuter, 1},
   
    {EquipmentLayer.Hands, 3},

    {EquipmentLayer.LegInner, 2},
    {EquipmentLayer.LegOuter, 2},
    {EquipmentLayer.KneeSupports, 2},
    {EquipmentLayer.KneeArmour, 2},
    {EquipmentLayer.AnkleSupports, 2},
    {EquipmentLayer.AnkleArmour, 2},

    {EquipmentLayer.BodyTattoo, 2},
    {EquipmentLayer.FaceTattoo, 4},
    {EquipmentLayer.MouthGuard, 4},

    {EquipmentLayer.Glasses, 4},
    {EquipmentLayer.ArmAccessory, 1}
  };

  public void PlayAnimationFor(BrowseableVariant variant)
  {
    // Stops any running preview so only the latest variant animates.
    StopAllCoroutines();
    StartCoroutine(Preview(variant));
  }

	System.Collections.IEnumerator Preview(BrowseableVariant variant)
  {
    // Waits at least one frame, then until Loaded is set; a variant with no equipment plays
    // nothing.
    yield return null;
    while (!Loaded)
    {
      yield return null;
    }

    if (variant.Equipment != null)
    {
      EquipmentLayer layer = variant.Equipment.Layer;
      int type = LayerAnimationMap[layer];

      m_Animator.SetBool("idle", false);
      m_Animator.SetInteger("type", type);
      m_Animator.SetTrigger("preview");

      // The preview trigger is cleared on the next frame, and BeginIdling is scheduled through
      // WaitFor with 3.
      this.WaitForFrame(ResetAnimation);
      this.WaitFor(3, BeginIdling);
    }
	}

  public override void ResetAnimation()
  {
    base.ResetAnimation();
    m_Animator.ResetTrigger("preview");
  }
}
