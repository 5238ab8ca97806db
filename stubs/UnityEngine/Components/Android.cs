// Engine stand-in: AndroidJavaClass and AndroidJavaObject. There is no Android runtime here, as on
// any other platform: a class has no raw class, and every call or field read gives the default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public T Call<T>(string methodName, params object[] args) => default(T);

        public T Get<T>(string fieldName) => default(T);

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public IntPtr GetRawClass() => IntPtr.Zero;

        public T GetStatic<T>(string fieldName) => default(T);

        public T CallStatic<T>(string methodName, params object[] args) => default(T);

        public void CallStatic(string methodName, params object[] args)
        {
        }
    }
}
