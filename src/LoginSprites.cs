/*
 * Returns the login sprite for true and the logout sprite for false.
 */
using System;
using UnityEngine;

[Serializable]
public class LoginSprites
{
    [SerializeField] private Sprite m_Login;
    [SerializeField] private Sprite m_Logout;

    public Sprite GetImage(bool login)
    {
        return login ? m_Login : m_Logout;
    }
}
