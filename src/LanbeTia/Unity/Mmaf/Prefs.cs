using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// The player's settings (music, sound, notifications) and the store campaigns, kept in
	/// PlayerPrefs across launches.
	/// </summary>
	public static class Prefs
	{
		private const string MusicKey = "musicMuted";
		private const string SfxKey = "sfxMuted";
		private const string NotifyKey = "allowNotify";
		private const string CampaignsKey = "campaigns";

		/// <summary>
		/// Notifications are allowed until the player turns them off.
		/// </summary>
		public static bool AllowNotify { get; private set; }

		/// <summary>
		/// Reads the saved settings and mutes the audio the player muted; a first run has
		/// everything on.
		/// </summary>
		public static void LoadFromPrefs()
		{
			AllowNotify = PlayerPrefs.GetInt(NotifyKey, 1) == 1;

			PrefabSingleton<Audio>.Instance.SetMute(Audio.Type.Music, PlayerPrefs.GetInt(MusicKey, 0) == 1);
			PrefabSingleton<Audio>.Instance.SetMute(Audio.Type.SFX, PlayerPrefs.GetInt(SfxKey, 0) == 1);
		}

		public static void SetMusicState(bool muted)
		{
			PlayerPrefs.SetInt(MusicKey, muted ? 1 : 0);
			PlayerPrefs.Save();
		}

		public static void SetSfxState(bool muted)
		{
			PlayerPrefs.SetInt(SfxKey, muted ? 1 : 0);
			PlayerPrefs.Save();
		}

		public static void SetNotifyState(bool allow)
		{
			AllowNotify = allow;
			PlayerPrefs.SetInt(NotifyKey, allow ? 1 : 0);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The saved campaigns, which are discounts; none on a first run.
		/// </summary>
		public static List<StockCampaign> GetDiscounts()
		{
			string saved = PlayerPrefs.GetString(CampaignsKey);
			if (string.IsNullOrEmpty(saved))
			{
				return new List<StockCampaign>();
			}

			return saved.ParseJson().ToList<DiscountCampaign>().ConvertAll<StockCampaign>(c => c);
		}

		public static void SetCampaigns(List<StockCampaign> campaigns)
		{
			PlayerPrefs.SetString(CampaignsKey, campaigns.ToJson().ToString());
			PlayerPrefs.Save();
		}
	}
}
