/*
 * A combat minigame that uses the base behaviour unchanged.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class CombatMinigameTest2 : CombatMinigame
{
}
