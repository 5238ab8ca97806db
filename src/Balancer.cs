/*
 * Empty MonoBehaviour component with no fields or behaviour of its own.
 */
using LanbeTia.Unity.Mmaf;
using UnityEngine;

public class Balancer : MonoBehaviour
{
}
