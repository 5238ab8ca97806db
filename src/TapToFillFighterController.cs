/*
 * Minigame fighter whose success state becomes MinigameObjectState(1, 2) after base setup.
 */
using UnityEngine;

public class TapToFillFighterController : MinigameFighterController
{
  protected override void Awake()
  {
    base.Awake();
    m_Success = new MinigameObjectState(1, 2);
  }
}
