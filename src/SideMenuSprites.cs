/*
 * Maps side menu buttons to sprites, sending Login and Logout through GetLogin, which picks from a
 * nested LoginSprites pair.
 */
using System;
using UnityEngine;

[Serializable]
public class SideMenuSprites
{
    [SerializeField] private LoginSprites m_EditorLogin;
    [SerializeField] private LoginSprites m_AndroidLogin;
    [SerializeField] private LoginSprites m_AppleLogin;
    [SerializeField] private Sprite m_Gym;
    [SerializeField] private Sprite m_Settings;
    [SerializeField] private Sprite m_Help;
    [SerializeField] private Sprite m_Switch;
    [SerializeField] private Sprite m_Achievements;
    [SerializeField] private Sprite m_Credits;

    public Sprite GetImage(SideMenuBtn btn)
    {
        switch (btn)
        {
            case SideMenuBtn.Gym: return m_Gym;
            case SideMenuBtn.Settings: return m_Settings;
            case SideMenuBtn.Help: return m_Help;
            case SideMenuBtn.Login: return GetLogin(true);
            case SideMenuBtn.Logout: return GetLogin(false);
            case SideMenuBtn.Switch: return m_Switch;
            case SideMenuBtn.Achievements: return m_Achievements;
            case SideMenuBtn.Credits: return m_Credits;
            // Buttons not listed above return null.
            default: return null;
        }
    }

    /// <summary>
    /// Public so callers can fetch a login or logout sprite directly, outside the button mapping.
    /// </summary>
    public Sprite GetLogin(bool login)
    {
        // Both the login and the logout sprite come from m_AndroidLogin's pair, chosen by the
        // flag.
        return m_AndroidLogin.GetImage(login);
    }
}
