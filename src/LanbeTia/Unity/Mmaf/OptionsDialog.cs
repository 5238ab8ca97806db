/*
 * Backs the sound, music and notification toggles. Start sets each toggle from the current mute
 * state or stored preference, then unpauses music and ambiance. Each button handler logs the new
 * value to analytics and applies it. Close pauses music and ambiance again. Audio and Prefs always
 * receive the muted value, which is the inverse of the toggle's Active state.
 */
using System;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class OptionsDialog : Dialog
	{
		private ToggleButton m_BtnSound;

		private ToggleButton m_BtnMusic;

		private ToggleButton m_BtnNotify;

		public OptionsDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_BtnSound = this.m_RectContent.FindComponent<ToggleButton>("BtnSound");
			this.m_BtnMusic = this.m_RectContent.FindComponent<ToggleButton>("BtnMusic");
			this.m_BtnNotify = this.m_RectContent.FindComponent<ToggleButton>("BtnNotification");
		}

		public override void Close()
		{
			base.Close();
			// Reverses Start, passing true where Start passed false.
			PrefabSingleton<Audio>.Instance.TogglePause(Audio.Type.Music, true);
			PrefabSingleton<Audio>.Instance.TogglePause(Audio.Type.Ambiance, true);
		}

		public void OnBtnMusic(Interaction eventData)
		{
			ToggleButton button = eventData.Button as ToggleButton;
			// Analytics receives 1 when the toggle is now on and 0 when it is off.
			Singleton<MMAFAnalytics>.Instance.Button("options:Music", (!button.Active ? 0 : 1));
			this.ToggleMusic(button.Active);
		}

		public void OnBtnNotification(Interaction eventData)
		{
			ToggleButton button = eventData.Button as ToggleButton;
			Singleton<MMAFAnalytics>.Instance.Button("options:Notify", (!button.Active ? 0 : 1));
			this.ToggleNotifications(button.Active);
		}

		public void OnBtnSound(Interaction eventData)
		{
			ToggleButton button = eventData.Button as ToggleButton;
			Singleton<MMAFAnalytics>.Instance.Button("options:FX", (!button.Active ? 0 : 1));
			this.ToggleSound(button.Active);
		}

		protected override void Start()
		{
			base.Start();
			this.m_BtnMusic.SetToggle(this.IsMusicOn(), false);
			this.m_BtnSound.SetToggle(this.IsSoundOn(), false);
			this.m_BtnNotify.SetToggle(this.IsNotifyOn(), false);
			PrefabSingleton<Audio>.Instance.TogglePause(Audio.Type.Music, false);
			PrefabSingleton<Audio>.Instance.TogglePause(Audio.Type.Ambiance, false);
		}

		private bool IsMusicOn()
		{
			return !PrefabSingleton<Audio>.Instance.IsMusicMuted();
		}

		private bool IsNotifyOn()
		{
			return Prefs.AllowNotify;
		}

		private bool IsSoundOn()
		{
			return !PrefabSingleton<Audio>.Instance.IsSfxMuted();
		}

		private void ToggleMusic(bool state)
		{
			// flag is true when music is to be muted, which matches IsMusicOn being the negation
			// of IsMusicMuted.
			bool flag = !state;
			PrefabSingleton<Audio>.Instance.ToggleMusic(flag);
			Prefs.SetMusicState(flag);
			// Muting clears the music player; unmuting restarts music for the current screen at
			// the end of the frame and unpauses it.
			if (flag)
			{
				PrefabSingleton<MusicMan>.Instance.CleanUp();
			}
			else
			{
				this.WaitForEndOfFrame(() => {
					PrefabSingleton<MusicMan>.Instance.ToScreen(null, null);
					PrefabSingleton<Audio>.Instance.TogglePause(Audio.Type.Music, false);
				});
			}
		}

		private void ToggleNotifications(bool state)
		{
			if (!state)
			{
				// Turning notifications off also cancels all scheduled local notifications.
				Singleton<NotificationManager>.Instance.CancelAllLocals();
			}
			// The OneSignal subscription follows the toggle directly, and then the choice is
			// saved.
			OneSignal.SetSubscription(state);
			Prefs.SetNotifyState(state);
		}

		private void ToggleSound(bool state)
		{
			bool flag = !state;
			PrefabSingleton<Audio>.Instance.ToggleSfx(flag);
			Prefs.SetSfxState(flag);
			if (flag)
			{
				// Muting effects clears the ambiance, voice, effects and commentary players.
				PrefabSingleton<AmbianceManager>.Instance.CleanUp();
				PrefabSingleton<VoiceManager>.Instance.CleanUp();
				PrefabSingleton<SFXManager>.Instance.CleanUp();
				PrefabSingleton<CommentaryManager>.Instance.CleanUp();
			}
			else
			{
				this.WaitForEndOfFrame(() => {
					// Ambiance is restarted for the screen named by the current HUD's type name.
					PrefabSingleton<AmbianceManager>.Instance.ToScreen(MonoSingleton<SceneController>.Instance.Hud.GetType().Name);
					PrefabSingleton<Audio>.Instance.TogglePause(Audio.Type.Ambiance, false);
				});
			}
		}
	}
}
