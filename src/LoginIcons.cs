/*
 * Sets this object's Image sprite once at start from the network login state: the Google logout
 * sprite when logged in, otherwise the Google login sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;


public class LoginIcons : MonoBehaviour
{
    private Image m_Img;

    [SerializeField]
    private Sprite m_GoogleLogin;

    [SerializeField]
    private Sprite m_GoogleLogout;

    [SerializeField]
    private Sprite m_IOSLogin;

    [SerializeField]
    private Sprite m_IOSLogout;

    [SerializeField]
    private Sprite m_Login;

    [SerializeField]
    private Sprite m_Logout;



    private void Awake()
    {
        
        // The Image must be on this same object; Start writes to it.
        m_Img = ((Component)transform).GetComponent<Image>();
        
    }

    private void Start()
    {

        bool logged = GameState.User.Network.LoggedIn;
        
        m_Img.sprite = logged ? m_GoogleLogout : m_GoogleLogin;
    }
}
