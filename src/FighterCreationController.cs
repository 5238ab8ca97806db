/*
 * Plays equipment and pose previews on the fighter-creation screen, using the FighterCreationIdle
 * controller. Each public method stops running coroutines and starts one that waits until Loaded
 * is true. That coroutine then sets the preview trigger, the type and the idle parameters, so only
 * the latest request plays.
 */
#region Using Statements

using System.Collections;
using UnityEngine;

#endregion

public class FighterCreationController : ShopFighterController
{
    #region Properties
    protected override AnimatorType ForcedAnimator
    {
        get { return AnimatorType.FighterCreationIdle; }
    }
    #endregion

    #region Library Functions
    public void PlayAnimationFor(EquipmentLayer layer)
    {
        if (layer == EquipmentLayer.None)
            return;

        StopAllCoroutines();
        StartCoroutine(Preview(layer));
    }

    private IEnumerator Preview(EquipmentLayer layer)
    {
        while (!Loaded)
            yield return null;

        // The type comes from LayerAnimationMap; a layer with no entry throws here.
        int type = LayerAnimationMap[layer];

        m_Animator.SetBool("idle", false);
        m_Animator.SetInteger("type", type);
        m_Animator.SetTrigger("preview");

        // One frame later ResetAnimation restores the base state, and after three seconds
        // BeginIdling resumes the idle cycle.
        this.WaitForFrame(ResetAnimation);
        this.WaitFor(3.0f, BeginIdling);
    }

    public override void ResetAnimation()
    {
        if (m_Animator != null)
        {
            // While the crossed-arms loop is playing, reset runs the uncross animation (type 101)
            // instead of jumping straight to the default state.
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Arms_Left_Loop"))
                UncrossArms();
            else
                base.ResetAnimation();
        }
    }

    public void CrossArms()
    {
        StopAllCoroutines();
        StartCoroutine(PlayAnim(100));
    }

    public void UncrossArms()
    {
        StopAllCoroutines();
        StartCoroutine(PlayAnim(101));
    }

    public void Discipline(Discipline disc)
    {
        StopAllCoroutines();
        // The discipline's enum value is offset from 100; for example, a value of 2 plays type
        // 102.
        StartCoroutine(PlayAnim(100 + (int)(disc)));
    }

    public void Reward()
    {
        StopAllCoroutines();
        StartCoroutine(PlayAnim(150));
    }

    private IEnumerator PlayAnim(int type)
    {
        while (!Loaded)
            yield return null;

        m_Animator.SetTrigger("preview");
        m_Animator.SetInteger("type", type);
        m_Animator.SetBool("idle", false);
    }
    #endregion
}
