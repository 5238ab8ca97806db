/*
 * A fighter controller that adds nothing beyond the base Awake setup.
 */
using UnityEngine;

public class CommentatorController : FighterController
{
    protected override void Awake()
    {
        base.Awake();
    }
}
