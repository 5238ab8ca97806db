/*
 * Sets the pleb's animation Type from the shared value and fires Top or Bot by the inspector flag.
 * It has no timer, so it only changes when Initialise is called again.
 */
#region Using Statements
using UnityEngine;
#endregion

public class GroundPlebController : PlebController
{
    #region Inspector Variables
    [SerializeField]
    private bool m_IsTop; 
    #endregion

    #region Library Functions
    public override void Initialise(int pos)
    {
        m_Animator.SetInteger("Type", pos);

        if (m_IsTop)
            m_Animator.SetTrigger("Top");
        else
            m_Animator.SetTrigger("Bot");
    }
    #endregion
}
