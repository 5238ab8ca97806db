using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The Facebook sign-in and friend list service, set up with
    /// DependantSingleton&lt;Facebook&gt;.SetInstance&lt;Facebook&gt;(). This build carries no
    /// Facebook plug-in, so no session can be opened: the player is never signed in, a login
    /// reports LoginFail and the friend list is empty.
    /// </summary>
    public class Facebook : DependantSingleton<Facebook>
    {
        /// <summary>
        /// There is no plug-in to start.
        /// </summary>
        public void Initialise()
        {
        }

        /// <summary>
        /// A session needs the plug-in, so there is never a valid one.
        /// </summary>
        public bool IsSessionValid()
        {
            return false;
        }

        /// <summary>
        /// Without the plug-in the login cannot be made; the handler hears LoginFail with no id.
        /// </summary>
        public void Login(FacebookLoginHandler callback)
        {
            callback.Invoke(FacebookLoginStatus.LoginFail, null);
        }

        /// <summary>
        /// Without a session there are no Facebook friends; the handler gets an empty list.
        /// </summary>
        public void LoadFriends(FacebookFriendHandler callback)
        {
            callback.Invoke(new List<Friend>());
        }

        /// <summary>
        /// No session is ever open, so there is nothing to close.
        /// </summary>
        public void Logout()
        {
        }
    }
}
