#region Using Statements
using UnityEngine;
#endregion

/// <summary>
/// Had to be seperate as the wrestler has different sucess animations.
/// </summary>
public class JuJitsuDTDController : MinigameFighterController
{
    #region Monobehaviour Functions
    protected override void Awake()
    {
        base.Awake();

        // The success range is 1 to 3 here, instead of the base class's 1 to 2.
        m_Success = new MinigameObjectState(1, 3);
        // Fail always picks state 0.
        m_Fail = new MinigameObjectState(0, 0);
    }
    #endregion
}
