/*
 * A TilePanel of MatchHistoryTile; all behaviour comes from the generic base.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public class MatchHistoryTilePanel : TilePanel<MatchHistoryTile>
    {
    }
}
