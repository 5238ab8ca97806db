using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// What an opened push notification asked of the game: a screen to go to (RedirectLocation)
	/// and store campaigns to fetch, kept until the title screen has acted on them.
	/// </summary>
	public static class PushHandler
	{
		private static readonly List<string> m_CampaignIds = new List<string>();

		public static string RedirectLocation { get; private set; }

		public static bool Redirect
		{
			get { return !string.IsNullOrEmpty(RedirectLocation); }
		}

		/// <summary>
		/// The campaigns still to fetch.
		/// </summary>
		public static int CampaignCount
		{
			get { return m_CampaignIds.Count; }
		}

		public static bool CampaignPending
		{
			get { return CampaignCount > 0; }
		}

		public static void ResetRedirect()
		{
			RedirectLocation = null;
		}

		public static void ResetCampaign()
		{
			m_CampaignIds.Clear();
		}

		/// <summary>
		/// Fetches each pending campaign and adds its discounts to the store; callback runs once
		/// for each campaign fetched, fail when one cannot be.
		/// </summary>
		public static void GetCampaigns(Action callback, Action fail)
		{
			new List<string>(m_CampaignIds).ForEach(id =>
				MonoSingleton<Kimura>.Instance.GetServerCampaign(id, json =>
				{
					m_CampaignIds.Remove(id);
					Singleton<Data>.Instance.Stock.AddCampaigns(json.ToList<DiscountCampaign>().ConvertAll<StockCampaign>(c => c));
					callback.AttemptInvoke();
				}, fail, fail));
		}
	}
}
