/*
 * Maps each discipline belt to the minimum fighter level a gatekeeper sparring session requires.
 */
using System;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class GatekeeperLevels : Map<DisciplineBelt, int>
    {
    }
}
