/*
 * Gives each tile the panel's Swap delegate as it stands at setup, so handlers added to Swap
 * afterwards do not reach those tiles.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class QuestTilePanel : TilePanel<QuestTile>
	{
		public event Action<QuestState> Swap = delegate { };
		
		protected override void InitialiseTile(QuestTile tile, IGameData data, Rect pos, int index)
		{
			base.InitialiseTile(tile, data, pos, index);
			
			tile.Swap = Swap;
		}
	}
}
