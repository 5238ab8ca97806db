// Stand-in for the Adjust SDK's start settings (com.adjust.sdk.AdjustConfig), named by
// src/com/adjust/sdk/IAdjust.cs; nothing makes or reads one.
namespace com.adjust.sdk
{
    public class AdjustConfig
    {
    }
}
