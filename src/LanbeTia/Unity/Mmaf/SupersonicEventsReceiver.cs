/*
 * Ensures that exactly one GameObject named after SupersonicEvents, found by that name, exists
 * under the singleton parent and carries the SupersonicEvents component whose events the device ad
 * classes subscribe to.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public static class SupersonicEventsReceiver
    {
        public static void Create()
        {
            string name = typeof (SupersonicEvents).Name;
            if (GameObject.Find(name) == null)
            {
                var go = new GameObject(name);
                go.transform.SetParent(SingletonParent.GetParent());
                go.AddComponent<SupersonicEvents>();
            }
        }
    }
}
