/*
 * Runs a drag-and-drop colour matching round: tokens sit on a rotating ring around a central
 * target, and dragging a token onto the target counts as a match when its colour equals the
 * current target colour. AssignParameters reads the session tuning and calls GeneratePattern,
 * which picks colours, colours and places the tokens, and picks a target from those colours. Input
 * passes from OnObjectSelect through OnObjectMove and OnObjectDrop to TokenDropResult and
 * GenerateNextTarget, with m_CurrentToken holding the dragged token and m_CanPress gating every
 * step. Once the last remaining token is dropped on the target, a clean round raises token count,
 * colour count and multiplier, a failed round resets them, and AlphaOut/AlphaIn fade the board
 * before a new pattern is generated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchColours : Minigame
{
    const float TargetScaleTime = 0.2f;

    [SerializeField]
    TokenSymbols m_Symbols;
    
    List<Token>
        m_Tokens;

    List<TokenColour>
        m_TokenColours;

    Vector2
        m_RingPos,
        m_CanvasSize;

    RectTransform
        m_Target,
        m_Ring,
        m_Rotater,
        m_TokenFolder;

    Image
        m_ImgTarget,
        m_ImgTargetPulse,
        m_ImgTargetSymbol;

    AnimationPlayer
        m_TargetPlayer;

    Token
        m_CurrentToken;

    TokenColour
        m_TargetColour;

    float
        m_BoundaryRadius;

    int
        m_TokenCount,
        m_ColourCount,
        m_MinTokens,
        m_MaxTokens,
        m_MinColours,
        m_MaxColours,
        m_TokenIncrement,
        m_ColourIncrement;

    float
        m_TargetScale,
        m_RingScale,
        m_RotateSpeed;

    bool
        m_PatternFailure,
        m_RotateActive = true,
        m_Clockwise;
    #region initialisation
    protected override void Awake()
    {
        base.Awake();

        m_Ring = transform.FindComponent<RectTransform>("Ring");
        m_Rotater = m_Ring.FindComponent<RectTransform>("Rotater");
        m_Target = m_Ring.FindComponent<RectTransform>("Target");
        m_TargetPlayer = m_Target.GetComponent<AnimationPlayer>();
        m_ImgTarget = m_Target.FindComponent<Image>("ImgBg");
        m_ImgTargetPulse = m_Target.FindComponent<Image>("ImgPulse");
        m_ImgTargetSymbol = m_Target.FindComponent<Image>("ImgSymbol");
        m_TokenFolder = m_Rotater.FindComponent<RectTransform>("Tokens");

        m_Tokens = m_Rotater.FindComponents<Token>("Tokens");

        // Tokens are placed and clamped on this radius, kept 6 units inside the ring's edge; a
        // ring 400 wide gives 194.
        m_BoundaryRadius = m_Ring.sizeDelta.x * 0.5f - 6.0f;

        // The target stays hidden until AssignParameters has sized it and generated the first
        // pattern.
        m_Target.SetActive(false);
        m_ImgTargetPulse.SetActive(false);
    }

    public override void StartMinigame() {
        base.StartMinigame();
        
        // The canvas size is needed by GetTargetDistance to turn the ring's anchored offset into a
        // pointer-space position, so drags only work after this runs.
        m_CanvasSize = GetComponentInParent<Canvas>().GetRect().rect.size;
    }

    public override void EndMinigame() {
        base.EndMinigame();
        
        // A token still being dragged when time runs out is stopped and hidden so it is not left
        // floating above the board.
        if (m_CurrentToken != null) {
            m_CurrentToken.StopAnims();
            m_CurrentToken.Toggle(false);
            m_CurrentToken = null;
        }
        m_RotateActive = false;
        m_Ring.SetActive(false);
    }

    protected override void AssignParameters() {
        base.AssignParameters();
        // Index 0 is read by the base class; indices 1 to 10 tune this game, and counts start at
        // their minimums.
        m_MinTokens = m_Session.GetIntParam(1);
        m_MaxTokens = m_Session.GetIntParam(2);
        m_MinColours = m_Session.GetIntParam(3);
        m_MaxColours = m_Session.GetIntParam(4);
        m_TokenIncrement = m_Session.GetIntParam(5);
        m_ColourIncrement = m_Session.GetIntParam(6);
        m_TargetScale = m_Session.GetFloatParam(7);
        m_RingScale = m_Session.GetFloatParam(8);
        m_RotateSpeed = m_Session.GetFloatParam(9);
        // Only the value 1 selects clockwise; any other value reverses the spin direction.
        m_Clockwise = m_Session.GetIntParam(10) == 1;

        m_TokenCount = m_MinTokens;
        m_ColourCount = m_MinColours;
        m_Target.localScale = new Vector2(m_TargetScale, m_TargetScale);
        m_Ring.localScale = new Vector2(m_RingScale, m_RingScale);
        m_Target.SetActive(true);
        GeneratePattern();
    }

    #endregion
    #region pattern handling

    void GeneratePattern() {
        // Requires m_ColourCount to be no larger than the number of TokenColour values and
        // m_TokenCount no larger than the number of Token children, or the indexing below runs
        // past the lists.
        List<TokenColour>
            shuffledColours = Extensions.Shuffle(Utilities.GetValues<TokenColour>()),
            chosenColours = new List<TokenColour>();

        for (int i = 0; i < m_ColourCount; i++) {
            chosenColours.Add(shuffledColours[i]);
        }

        // The target is drawn from the chosen colours, so at least one token of that colour is
        // always on the board.
        SetTargetColour(Utilities.GetRandomElement(chosenColours));

        m_TokenColours = new List<TokenColour>();

        // The first m_ColourCount tokens take each chosen colour once, and the rest are random
        // among them; with 3 colours and 5 tokens, tokens 0 to 2 get one colour each and tokens 3
        // and 4 repeat any of the three.
        for (int i = 0; i < chosenColours.Count; i++) {
            m_TokenColours.Add(chosenColours[i]);
        }

        for (int i = m_TokenColours.Count; i < m_TokenCount; i++) {
            m_TokenColours.Add(Utilities.GetRandomElement(chosenColours));
        }

        for (int i = 0; i < m_TokenCount; i++) {
            m_Tokens[i].SetColour(m_TokenColours[i], m_Symbols);
            m_Tokens[i].SetActive(true);

            Vector2 position = Utilities.UnitOnEqualSpacedCircle(m_TokenCount, i) * m_BoundaryRadius;
            // Each token is offset from the target's local position by the unit vector Utilities
            // returns for index i out of m_TokenCount, scaled to the boundary radius;
            // OriginalPosition lets a missed drop snap back here.
            Vector3 position2 = new Vector3(position.x, position.y, 0.0f) + m_Target.localPosition;
            m_Tokens[i].Rect.localPosition = position2;
            m_Tokens[i].OriginalPosition = position2;
        }

        // A new pattern starts clean; any wrong drop during it sets this flag and decides the
        // round's outcome.
        m_PatternFailure = false;
    }
    
    protected override void Update() {
        base.Update();

        // The container spins by speed times frame time in degrees, e.g. speed 90 at 0.016 s per
        // frame turns 1.44 degrees, while the target symbol and every token are reset so they stay
        // upright; this starts true, so spinning runs from the first frame.
        if (m_RotateActive) {
            float angle = Time.deltaTime * m_RotateSpeed;
            int direction = (m_Clockwise) ? 1 : -1;
            var newRotationAngle = new Vector3(0, 0, angle * direction);        
            m_Rotater.eulerAngles = m_Rotater.eulerAngles + newRotationAngle;
            m_ImgTargetSymbol.rectTransform.eulerAngles = Vector3.zero;
            m_Tokens.ForEach(t => t.ResetRotation());
        }
    }

    void GenerateNextTarget() {
        m_CurrentToken.SetActive(false);
        // Removes one entry of the dropped colour, so after generation the list works as a
        // multiset of colours still on the board, not an index-aligned copy.
        m_TokenColours.Remove(m_CurrentToken.Colour);

        if (m_CurrentToken.Colour != m_TargetColour) {
            if (Multiplier == 1) {
                PrefabSingleton<SFXManager>.Instance.IncorrectSmall();
            }
            else {
                PrefabSingleton<SFXManager>.Instance.IncorrectBig();
            }
            // Subtracting the whole multiplier drops it to the floor of 1, and the token count
            // falls back to the minimum for the next pattern.
            DecreaseMultiplier(Multiplier);
            SetNextColour();
            m_TokenCount = m_MinTokens;
            m_PatternFailure = true;
            StartCoroutine(PlayPulse(false));
        }
        else {
            PrefabSingleton<SFXManager>.Instance.CorrectSmall();
            IncreaseScore();
            SetNextColour();
            StartCoroutine(PlayPulse(true));
        }

        m_CurrentToken = null;
    }

    void SetNextColour() {
        // When no colours remain the target keeps its last colour; the round-end logic in
        // TokenDropResult takes over.
        if (m_TokenColours.Count > 0) {
            SetTargetColour(Utilities.GetRandomElement(m_TokenColours));
        } 
    }

    /// <summary>
    /// Applies t as the x and y scale of recTrans while keeping the z scale of the target.
    /// </summary>
    void PulseTick(float t,RectTransform recTrans) 
    {
        Vector3 tempScale = m_Target.localScale;
        tempScale.x = t;
        tempScale.y = t;

        recTrans.localScale = tempScale;
    }

    System.Collections.IEnumerator PlayPulse(bool correct) {
        string animName = (correct) ? "PulseCorrect" : "PulseIncorrect";
        
        m_ImgTargetPulse.SetActive(true);
        // Any running target animation is stopped, and the pulse animation is played only after
        // the end of the frame; the pulse image is hidden again when it finishes.
        m_TargetPlayer.StopAnimations();
        yield return new WaitForEndOfFrame();
        m_TargetPlayer.Play(animName, () => {
            m_ImgTargetPulse.SetActive(false);
        });
    }

    /// <summary>
    /// Sets the target.
    /// </summary>
    private void SetTargetColour (TokenColour tokenColour)
    {
        Color c = RGB.Get(tokenColour);
        m_TargetColour = tokenColour;
        m_ImgTarget.color = c;
        m_ImgTargetSymbol.sprite = m_Symbols.Get(m_TargetColour);
    }
    #endregion
    #region input interactions

    void SetAlphas(bool alphaOut) {
        float alpha = (alphaOut) ? AlphaMin : AlphaFull;
        m_Ring.FindComponent<Image>("ImgBg").SetAlpha(alpha);
        m_Target.FindComponent<Image>("ImgBg").SetAlpha(alpha);
        // Every token image is faded, including inactive ones, so tokens shown by the next pattern
        // already have the right alpha.
        m_Tokens.ForEach(t => t.Image.SetAlpha(alpha));
    }

    void TokenDropResult(Vector3 mousePos) {
        // The token was moved under this minigame's transform while dragged, so it is returned to
        // the rotating token container at scale 1.
        m_CurrentToken.Rect.SetParent(m_TokenFolder);
        m_CurrentToken.Rect.localScale = new Vector3(1, 1, 1);

        // A hit means the drop point is within the sum of the token's and target's half-widths
        // from the ring centre; an 80-wide token and 120-wide target hit within 100 units.
        var distFromTarget = GetTargetDistance(mousePos);
        var shapeExtent = m_CurrentToken.Rect.sizeDelta.x * 0.5f;
        var targetExtent = m_Target.sizeDelta.x * 0.5f;

        if (distFromTarget <= shapeExtent + targetExtent) {
            // More than one colour left means the round continues, and input reopens after 0.1 s.
            if (m_TokenColours.Count > 1) {
                GenerateNextTarget();
                WaitFor(0.1f, () => m_CanPress = true);
            }
            else {
                GenerateNextTarget();
                if (!m_PatternFailure) {
                    // Counts grow toward their maximums; min 4, step 2, max 9 gives 4, 6, 8, 9.
                    // Input stays closed until AlphaIn runs from the player controller's callback.
                    if (m_TokenCount < m_MaxTokens) {
                        m_TokenCount = Mathf.Min(m_TokenCount + m_TokenIncrement, m_MaxTokens);
                    }
                    PrefabSingleton<SFXManager>.Instance.CorrectBig();
                    IncreaseMultiplier();
                    if (m_ColourCount < m_MaxColours) {
                        m_ColourCount = Mathf.Min(m_ColourCount + m_ColourIncrement, m_MaxColours);
                    }
                    AlphaOut();
                    PlayTextFeedback(MinigameSuccess.Success);
                    m_PlayerController.PlaySuccess(AlphaIn);
                }
                else {
                    m_ColourCount = m_MinColours;
                    AlphaOut();
                    PlayTextFeedback(MinigameSuccess.Fail);
                    m_PlayerController.PlayFail(AlphaIn);
                }
            }
        }
        else {
            // A miss snaps the token back to its spot on the ring and reopens input after 0.1 s.
            m_CurrentToken.Rect.localPosition = m_CurrentToken.OriginalPosition;
            m_CurrentToken = null;
            WaitFor(0.1f, () => m_CanPress = true);
        }
    }
    #endregion

    protected override void AlphaIn() {
        // With a second or less left no new pattern is made, so the board stays faded and input
        // stays closed until the timer ends.
        if (GameTimer.GetTimeLeft() > 1.0f) {
            m_RotateActive = true;
            SetAlphas(false);
            GeneratePattern();
            m_CanPress = true;
        }
    }

    protected override void AlphaOut() {
        m_RotateActive = false;
        SetAlphas(true);
    }
    
    float GetTargetDistance(Vector2 tokenPos) {
        // Caches the ring centre as canvas centre plus the ring's anchored offset; OnObjectMove
        // reads m_RingPos right after this call.
        m_RingPos = m_CanvasSize * 0.5f + m_Ring.anchoredPosition;
        return Vector3.Distance(tokenPos, m_RingPos);
    }

    #region event handling
    
    public void OnObjectSelect(Interaction interaction) {
        if (m_CanPress) {
            var selectedRect = interaction.Transform;
            // The touched object is a child of a token, matched by its parent's name, so token
            // names must be unique.
            var token = m_Tokens.Find(t => t.Rect.name == selectedRect.parent.name);

            PrefabSingleton<SFXManager>.Instance.MinigameInteract();

            m_CurrentToken = token;
            // Reparenting takes the token out of the rotating container so it no longer spins
            // while being dragged.
            m_CurrentToken.Rect.SetParent(this.transform);
            m_CurrentToken.Select();
        }
    }

    public void OnObjectMove(Interaction interaction) {
        if (m_CanPress && m_CurrentToken != null) {
            var posDelta = GetTargetDistance(interaction.CurrentPos);

            // Drags are clamped to a circle around the ring centre; with radius 194, a pointer 300
            // units right of centre puts the token 194 units right.
            if (posDelta > m_BoundaryRadius) {
                Vector2 newPos = (interaction.CurrentPos - m_RingPos).normalized;
                m_CurrentToken.Rect.anchoredPosition = newPos * m_BoundaryRadius + m_RingPos;
            }
            else {
                m_CurrentToken.Rect.anchoredPosition = interaction.CurrentPos;
            }
        }
    }

    public void OnObjectDrop(Interaction interaction) {
        if (m_CanPress && m_CurrentToken != null) {
            // Input closes at once so no second drag can start before the drop animation's
            // callback resolves this one.
            m_CanPress = false;
            m_CurrentToken.Drop(
                () => TokenDropResult(interaction.CurrentPos)
            );
        }
    }
    #endregion
}
