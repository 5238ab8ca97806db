using UnityEngine;

/// <summary>
/// Receives hits like any button but reacts to no pointer event; only its hit area has an effect.
/// </summary>
public class BlockerButton : RectButton
{
    public override void OnPointerDown()
    {
        // Do nothing
    }

    public override void OnPointerHold(bool hit)
    {
        // Do nothing
    }

    public override void OnPointerUp(bool hit)
    {
        // Do nothing
    }
}
