using System;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class MessageTilePanel : TilePanel<MessageTile>
	{
		public Action<MessageTile>
			Deleted = delegate(MessageTile msg)
				          {
					          // Default no-op
				          };

		/// <summary>
		/// Each tile calls Deleted as it is when the tile is deleted, so a listener added later
		/// still hears it.
		/// </summary>
		protected override void InitialiseTile(MessageTile tile, IGameData data, Rect pos, int index)
		{
			base.InitialiseTile(tile, data, pos, index);

			tile.SetOnDelete(t => Deleted(t));
		}
	}
}
