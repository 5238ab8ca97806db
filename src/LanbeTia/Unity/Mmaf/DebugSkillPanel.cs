/*
 * A TilePanel of DebugSkillTile with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class DebugSkillPanel : TilePanel<DebugSkillTile>
    {
        public DebugSkillPanel() : base() { }
    }
}
