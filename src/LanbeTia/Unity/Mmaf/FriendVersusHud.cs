/*
 * Empty VersusHud subclass; all behaviour comes from the base class.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;

    public class FriendVersusHud : VersusHud
    {
    }
}
