// Stand-in for the UnbiasedTime plug-in's component (UnbiasedTime, the object StartHud finds).
// Nothing asks it the time, so it holds nothing.
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
}
