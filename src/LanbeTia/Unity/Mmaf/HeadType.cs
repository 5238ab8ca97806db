/*
 * Head type entry with no members beyond what GameData defines.
 */
using System;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class HeadType : GameData {
        
    }
}
