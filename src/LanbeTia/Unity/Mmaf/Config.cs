/*
 * Holds tunable settings in static fields with defaults and saves or restores them with
 * PlayerPrefs under fixed keys. When a key is missing on load, LoadFromPrefs uses the same
 * defaults.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public static class Config
	{
		public const int DefaultCns = 3;
		public const int DefaultEng = 3;
		public const int DefaultTime = 11;
		public const double DefaultWin = 1.0;
		public const double DefaultLoss = 1.0;

		/// <summary>
		/// EC and ECD have literal defaults that are repeated in LoadFromPrefs, so change both
		/// places together.
		/// </summary>
		public static int EC = 15;
		public static double ECD = 0.25;
		public static int LimCns = DefaultCns;
		public static int LimEng = DefaultEng;
		public static int NotificationTime = DefaultTime;
		public static double WinMultiplier = DefaultWin;
		public static double LossMultiplier = DefaultLoss;

		public static void SaveToPrefs()
		{
			PlayerPrefs.SetInt("EC", EC);
			// PlayerPrefs only stores floats, so the double is narrowed. A reloaded value can
			// differ slightly from the value saved, although 0.25 survives exactly.
			PlayerPrefs.SetFloat("ECD", (float)ECD);
			PlayerPrefs.SetInt("LimCns", LimCns);
			PlayerPrefs.SetInt("LimEng", LimEng);
			PlayerPrefs.SetInt("msgEpochH", NotificationTime);
			PlayerPrefs.SetFloat("pvpMulW", (float)WinMultiplier);
			PlayerPrefs.SetFloat("pvpMulL", (float)LossMultiplier);
			// Writes the values to disk at once rather than waiting for the application to quit.
			PlayerPrefs.Save();
		}

		public static void LoadFromPrefs()
		{
			EC = PlayerPrefs.GetInt("EC", 15);
			ECD = PlayerPrefs.GetFloat("ECD", 0.25f);
			LimCns = PlayerPrefs.GetInt("LimCns", Config.DefaultCns);
			LimEng = PlayerPrefs.GetInt("LimEng", Config.DefaultEng);
			NotificationTime = PlayerPrefs.GetInt("msgEpochH", Config.DefaultTime);
			WinMultiplier = PlayerPrefs.GetFloat("pvpMulW", (float)Config.DefaultWin);
			LossMultiplier = PlayerPrefs.GetFloat("pvpMulL", (float)Config.DefaultLoss);

		}
	}
}
