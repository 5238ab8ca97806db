/*
 * Starts the combat director's environment setup, then runs the callback once the director reports
 * it has loaded.
 */
using UnityEngine;

public class ArenaController : EnvironmentController
{
  public override void Initialise(System.Action callback)
  {
    Singleton<CombatInfo>.Instance.Director.EnvironmentInitialise();
    this.WaitUntil(() => Singleton<CombatInfo>.Instance.Director.IsLoaded, callback);
  }
}
