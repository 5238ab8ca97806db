using System;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Asked when this device and the server hold the same account at different progress: the
    /// primary button keeps the server's copy, the secondary keeps this device's, which takes the
    /// server's tokens as when both agree. Either way the login then goes on.
    /// </summary>
    public class AccountMergeDialog : DialogConfirm
    {
        private UserProfile m_Downloaded;
        private Action<Action> m_OnChecked;
        private Action m_Callback;

        public void Initialise(UserProfile downloaded, Action<Action> onChecked, Action callback)
        {
            m_Downloaded = downloaded;
            m_OnChecked = onChecked;
            m_Callback = callback;

            SetText("login-check", GameState.User.Steps, downloaded.Steps);

            BtnPrimary += KeepDownloaded;
            BtnSecondary += KeepLocal;
        }

        private void KeepDownloaded()
        {
            Close();
            MonoSingleton<GameState>.Instance.SetUser(m_Downloaded);
            m_OnChecked(m_Callback);
        }

        private void KeepLocal()
        {
            Close();
            GameState.User.Network.SetTokens(m_Downloaded.Network);
            m_OnChecked(m_Callback);
        }
    }
}
