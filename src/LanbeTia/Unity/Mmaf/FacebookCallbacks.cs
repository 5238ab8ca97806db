/*
 * Callback signatures for a login status with an id, and for a list of friends.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public delegate void FacebookLoginHandler(FacebookLoginStatus status, string id);
    public delegate void FacebookFriendHandler(List<Friend> friends);
}
