/*
 * Shares mugshot sprites across pooled friend tiles. Start subscribes to both events on each
 * pooled tile. Requests are answered from a dictionary keyed by name, and sprites that tiles
 * report as loaded are stored under their sprite name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class FriendTilePanel : TilePanel<FriendTile>
	{
		#region Variables

		private Dictionary<string, Sprite> m_LoadedSprites;

		#endregion

		#region Methods

		protected override void Awake()
		{
			base.Awake();

			m_LoadedSprites = new Dictionary<string, Sprite>();
		}

		private void Start()
		{
			// Only the tiles GetPooledTiles returns at Start are subscribed.
			List<FriendTile> pooled = GetPooledTiles();
			
			for (int i = 0; i < pooled.Count; i++)
			{
				pooled[i].RequestMugshot += OnRequestMugshot;
				pooled[i].MugshotLoaded += OnMugshotLoaded;
			}
		}

	    private void OnRequestMugshot(string name, Action<Sprite> callback)
	    {
			if (m_LoadedSprites.ContainsKey(name))
		    {
				callback.AttemptInvoke(m_LoadedSprites[name]);
		    }
		    else
		    {
				// A miss answers null, which makes the tile load the mugshot itself.
				callback.AttemptInvoke(null);
		    }
	    }

	    private void OnMugshotLoaded(Sprite sprite)
	    {
		    var name = sprite.name;
		    // Keeps the first sprite per name; later duplicates are ignored instead of making Add
		    // throw.
		    if (!m_LoadedSprites.ContainsKey(name))
		    {
				m_LoadedSprites.Add(name, sprite);
		    }
	    }

	    #endregion
	}
}
