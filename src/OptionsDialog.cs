/*
 * Settings dialog whose primary button shows only while the user is logged in to the network.
 */
using UnityEngine;
using UnityEngine.UI;


public class OptionsDialog : SettingsDialog
{
    protected override void Start()
    {
        base.Start();

        m_BtnPrimary.SetActive(GameState.User.Network.LoggedIn);


    }

}
