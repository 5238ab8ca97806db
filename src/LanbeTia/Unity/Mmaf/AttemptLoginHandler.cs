using System;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The Attempt login event handler.
    /// </summary>
    public delegate void AttemptLoginHandler(string email, string password, string username, Action failHandler);
}
