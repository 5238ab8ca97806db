// Stand-in for the Adjust SDK's component (com.adjust.sdk.Adjust, the object StartHud finds).
// There is no attribution service here: tracked events are sent nowhere.
using UnityEngine;

namespace com.adjust.sdk
{
    public class Adjust : MonoBehaviour
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
        }
    }
}
