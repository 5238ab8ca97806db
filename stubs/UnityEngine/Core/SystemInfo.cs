// Engine stand-in (written from the game's calls): UnityEngine.SystemInfo. The device's identifier
// is a stable hash of this machine and user.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_Id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    using (SHA1 sha = SHA1.Create())
                    {
                        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                        s_Id = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                    }
                }
                return s_Id;
            }
        }
    }
}
