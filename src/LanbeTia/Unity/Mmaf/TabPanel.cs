using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Adds no members. All behaviour comes from TilePanel&lt;TabTile&gt;.
	/// </summary>
	public class TabPanel : TilePanel<TabTile>
	{
	}
}
