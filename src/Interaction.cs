/*
 * Holds a snapshot of one pointer interaction with a button, captured at construction by comparing
 * the current input position with the press start and the previous sample. Empty yields an
 * instance with all defaults.
 */
using UnityEngine;

public class Interaction
{
    public Interaction(RectTransform transform, RectButton button, Vector2 startPos, Vector2 lastPos, float startTime, bool onButton)
    {
        Transform = transform;
        Button = button;
        
        CurrentPos = MonoSingleton<Game>.Instance.GetInputPosition();
        // Example: start (10,10), last (30,10), current (35,12) give TotalDeltaPos (25,2) and
        // DeltaPos (5,2).
        TotalDeltaPos = CurrentPos - startPos;
        DeltaPos = CurrentPos - lastPos;
        
        StartPos = startPos;
        // Real time keeps DeltaTime counting when time scale is 0.
        var now = Time.realtimeSinceStartup;
        
        DeltaTime = now - startTime;
        StartTime = startTime;
        OnButton = onButton;
    }
    
    private Interaction() {}

    public RectTransform Transform { get; private set; }
    public RectButton Button { get; private set; }
    
    public Vector2 TotalDeltaPos { get; private set; }
    public Vector2 CurrentPos { get; private set; }
    public Vector2 DeltaPos { get; private set; }
    public Vector2 StartPos { get; private set; }
    
    public float DeltaTime { get; private set; }
    public float StartTime { get; private set; }
    
    public bool OnButton { get; private set; }

    public static Interaction Empty()
    {
        return new Interaction();
    }
}
