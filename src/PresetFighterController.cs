/*
 * Fighter for preset selection, using the FighterPresetIdle controller. Awake caches the
 * FxCharacterPreset effect, which must exist or the dictionary lookup throws. ToggleSelected sets
 * the Selected bool and plays or stops that effect.
 */
#region Using Statements

using UnityEngine;

#endregion

public class PresetFighterController : FighterController
{
    #region Member Variables

    private UiEffect m_FxSelected;
    #endregion

    #region Properties

    protected override AnimatorType ForcedAnimator
    {
        get { return AnimatorType.FighterPresetIdle; }
    }

    #endregion

    #region Monobehaviour Functions

    protected override void Awake()
    {
        base.Awake();

        m_FxSelected = m_Fx["FxCharacterPreset"];
    }
    #endregion

    #region Library Functions

    public void ToggleSelected(bool state)
    {
        if (m_Animator != null)
            m_Animator.SetBool("Selected", state);

        if (state)
            m_FxSelected.Play();
        else
            m_FxSelected.Stop();
    }
    #endregion
}
