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
		/// Each tile stores the delegate value Deleted holds at this moment. Reassigning Deleted
		/// later does not reach tiles already initialised.
		/// </summary>
		protected override void InitialiseTile(MessageTile tile, IGameData data, Rect pos, int index)
		{
			base.InitialiseTile(tile, data, pos, index);

			tile.SetOnDelete(Deleted);
		}
	}
}
