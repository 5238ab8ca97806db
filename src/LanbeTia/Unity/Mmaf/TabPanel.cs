/*
 * Panel of TabTiles whose SetLabelCount updates the matching tab, skipping it if Find returns
 * null.
 */
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TabPanel : TilePanel<TabTile>
	{
		public void SetLabelCount(string id, int count)
		{
			var tile = Find(id);
			if (tile != null) tile.SetLabelCount(count);
		}
	}
}
