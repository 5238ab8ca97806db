/*
 * Limits success to states 1 and 3 and makes failure always state 0, replacing the pools set in
 * the base Awake.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf
{
    public class JuJitsuDTDController : MinigameFighterController
    {
        protected override void Awake()
        {
            base.Awake();
            m_Success = new MinigameObjectState(1, 3);
            m_Fail = new MinigameObjectState(0, 0);
        }
    }
}
