using LanbeTia.Unity.Mmaf;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class HelpDialog : Dialog
    {
        #region Protected Methods

        /// <summary>
        /// Start is called just before any of the
        /// Update methods is called the first time.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Shows the user id, server name, game version and the Unity engine version, labelled
            // "Platform".
            ForceText("ID: " + GameState.User.Id + "\nHost: " + CanvasSingleton<Server>.Instance.ServerName + "\nVersion: " + Game.Version + "\nPlatform: " + Application.unityVersion);
        }

        #endregion Protected Methods

        public override void OnBtnPrimary(Interaction eventData)
        {
            Debug.Log(eventData.Button.name + " clicked!\n");
            Singleton<HelpshiftHandler>.Instance.ShowFaqs();
        }

    }
}
