using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Animations for an exchange during a fight
/// </summary>
public class ExchangeAnimations
{
    /// <summary>
    /// Builds the tween choreography for one fighting exchange between two objects. The x direction
    /// is mirrored by which side attacks or won, and avatar targets are never moved. Basic and
    /// Evade play the approach, and Winner plays the outcome: the winner pulses and the loser is
    /// pushed aside.
    /// </summary>
    public static void Basic(GameObject offence, GameObject target, bool leftAttacking, float collisionTime)
    {
        // When left attacks, the offence is tweened to an anchor x of -200 and the target to +200;
        // these signs flip when right attacks.
        var basicMove = 200f * (leftAttacking ? 1 : -1);
        offence.Create<MoveTween>(collisionTime, EaseType.QuadIn).Initialise(-basicMove, null, null, MoveType.Anchor);
        if (!ExchangeManager.IsAvatar(target))
        {
            target.Create<MoveTween>(collisionTime, EaseType.QuadIn).Initialise(basicMove, null, null, MoveType.Anchor);
        }
    }

    public static void Winner(GameObject winner, GameObject loser, bool leftWon, float time)
    {
        var endpoint = 380f * (leftWon ? 1 : -1);
        // The pulse is two chained halves: up to 1.1 over half the time, then back to 1 from the
        // completion callback. Together they last the full time.
        winner.Create<ScaleTween>(time / 2f, EaseType.QuadIn, delegate
        {
            winner.Create<ScaleTween>(time / 2f, EaseType.QuadInOut).Initialise(1f);
        }).Initialise(1.1f);

        if (!ExchangeManager.IsAvatar(loser))
        {
            loser.Create<MoveTween>(time, EaseType.QuadOut).Initialise(endpoint, null, null, MoveType.Anchor);
        }
    }

    public static void Evade(GameObject offence, GameObject target, bool leftAttacking, float collisionTime)
    {
        var basicMove = 200f * (leftAttacking ? 1 : -1);
        // Evade splits collisionTime in two. The target meets the offence at 200 in the first
        // half, then the delayed tween carries it to 380 in the second half, so the whole sequence
        // still takes collisionTime.
        var escapePoint = 380f * (leftAttacking ? 1 : -1);
        offence.Create<MoveTween>(collisionTime / 2f, EaseType.QuadIn).Initialise(-basicMove, null, null, MoveType.Anchor);
        if (!ExchangeManager.IsAvatar(target))
        {
            target.Create<MoveTween>(collisionTime / 2f, EaseType.QuadIn).Initialise(basicMove, null, null, MoveType.Anchor);

            MonoSingleton<Game>.Instance.WaitFor(collisionTime / 2f, delegate
            {
                target.Create<MoveTween>(collisionTime / 2f, EaseType.QuadIn).Initialise(escapePoint, null, null, MoveType.Anchor);
            });
        }

    }
}
