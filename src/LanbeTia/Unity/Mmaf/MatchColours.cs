/*
 * Runs a drag-and-drop colour matching game: a rotating ring of tokens surrounds a target in the
 * middle that shows one colour. AssignParameters reads the session's limits and builds the first
 * pattern. GeneratePattern picks the colours, then colours and places the active tokens, and picks
 * the target colour from those colours. Each drop goes through OnTokenDropped; a token that
 * reaches the target goes to GenerateNextTarget, which scores or penalises it and picks the next
 * target from the colours still on the ring. When the last token is used, the token and colour
 * counts grow or reset, the game fades out, and AlphaIn builds a new pattern after the player
 * animation.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class MatchColours : Minigame
    {
        private const float TargetScaleTime = 0.2f;

        [SerializeField]
        private TokenSymbols m_Symbols = default(TokenSymbols);

        [SerializeField]
        private UiEffect m_FxSuccess = null;

        [SerializeField]
        private UiEffect m_FxFail = null;

        /// <summary>
        /// Token components under Rotater/Tokens. A pattern uses only the first m_TokenCount of
        /// them, so m_TokenCount must not exceed this list's length.
        /// </summary>
        private List<Token> m_Tokens;
        /// <summary>
        /// Colours of the tokens still on the ring in the current pattern. Each drop that reaches
        /// the target removes one entry, and the count decides when the pattern ends.
        /// </summary>
        private List<TokenColour> m_TokenColours;
        private RectTransform m_Target;
        private RectTransform m_Ring;
        private RectTransform m_Rotater;
        private Vector2 m_CanvasCenter;
        private Image m_ImgRing;
        private Image m_ImgTarget;
        private Image m_ImgTargetSymbol;
        private TokenColour m_TargetColour;

        private bool m_RotateActive = true;
        private float m_BoundaryRadius;

        private int m_TokenCount;
        private int m_ColourCount;

        private int m_MinTokens;
        private int m_MaxTokens;
        /// <summary>
        /// Any wrong drop in the current pattern sets this, and GeneratePattern clears it. At the
        /// end of the pattern it decides between raising the counts and resetting them.
        /// </summary>
        private bool m_PatternFailure;
        private int m_MinColours;
        private int m_MaxColours;
        private int m_TokenIncrement;
        private int m_ColourIncrement;

        private float m_TargetScale;
        private float m_RingScale;
        private float m_RotateSpeed;
        private bool m_Clockwise;

        protected override void Awake()
        {
            base.Awake();

            m_Ring = transform.FindComponent<RectTransform>("Ring");
            m_ImgRing = m_Ring.FindComponent<Image>("ImgBg");

            m_Target = transform.FindComponent<RectTransform>("Target");
            m_Rotater = m_Ring.FindComponent<RectTransform>("Rotater");
            m_ImgTarget = m_Target.FindComponent<Image>("ImgBg");
            m_ImgTargetSymbol = m_Target.FindComponent<Image>("ImgSymbol");

            m_Tokens = m_Rotater.FindComponents<Token>("Tokens");
            // Tokens sit six units inside the ring's edge, so a ring 400 wide gives a radius of
            // 194. sizeDelta does not include the localScale set in AssignParameters.
            m_BoundaryRadius = (m_Ring.sizeDelta.x * 0.5f) - 6;

            m_Target.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            // This is half the canvas size, the canvas centre. OnTokenDropped adds it to the
            // ring's anchored position to compare the ring with drop positions.
            m_CanvasCenter = GetComponentInParent<Canvas>().GetRect().sizeDelta * 0.5f;
            m_Tokens.ForEach(t =>
            {
                t.Initialise(m_Ring.anchoredPosition, m_BoundaryRadius, m_CanvasCenter, transform, this);
                t.Dropped += OnTokenDropped;
            });
        }

        public override void StartMinigame()
        {
            base.StartMinigame();
        }

        public override void EndMinigame()
        {
            base.EndMinigame();
            m_Tokens.ForEach(t => t.Disable());
            m_RotateActive = false;
            m_Ring.SetActive(false);
            m_Target.SetActive(false);
        }

        protected override void AssignParameters()
        {
            base.AssignParameters();
            // The base class reads parameter 0 as the multiplier increment, so this game's values
            // start at index 1.
            m_MinTokens = m_Session.GetIntParam(1);
            m_MaxTokens = m_Session.GetIntParam(2);
            m_MinColours = m_Session.GetIntParam(3);
            m_MaxColours = m_Session.GetIntParam(4);
            m_TokenIncrement = m_Session.GetIntParam(5);
            m_ColourIncrement = m_Session.GetIntParam(6);
            m_TargetScale = m_Session.GetFloatParam(7);
            m_RingScale = m_Session.GetFloatParam(8);
            m_RotateSpeed = m_Session.GetFloatParam(9);
            m_Clockwise = m_Session.GetIntParam(10) == 1;

            // Each session starts at the minimum token and colour counts, and OnTokenDropped
            // raises them after clean patterns.
            m_TokenCount = m_MinTokens;
            m_ColourCount = m_MinColours;

            m_Target.localScale = new Vector2(m_TargetScale, m_TargetScale);
            m_Ring.localScale = new Vector2(m_RingScale, m_RingScale);

            m_Target.SetActive(true);
            // Every token is disabled first, so tokens beyond m_TokenCount, which GeneratePattern
            // never touches, stay hidden.
            m_Tokens.ForEach(t => t.Disable());
            GeneratePattern();
        }

        private void GeneratePattern()
        {
            // 1) Select the colours at random to use in the pattern
            var colours = Extensions.Shuffle(Utilities.GetValues<TokenColour>());
            var targetColours = new List<TokenColour>();

            // Takes the first m_ColourCount of the shuffled values, so m_ColourCount must not
            // exceed the number of TokenColour values.
            for (int i = 0; i < m_ColourCount; i++)
            {
                var colour = colours[i];
                targetColours.Add(colour);
            }

            SetTargetColour(targetColours.GetRandom());

            // 2) Assign the tokens one of the selected colours
            m_TokenColours = new List<TokenColour>();

            // The first tokens get one of each picked colour, so every picked colour appears on
            // the ring; the rest are filled at random from the same picks. With 2 colours and 5
            // tokens, tokens 0 and 1 carry the two colours and tokens 2 to 4 each get a random one
            // of them.
            for (int i = 0; i < targetColours.Count; i++)
            {
                m_TokenColours.Add(targetColours[i]);
            }

            for (int i = m_TokenColours.Count; i < m_TokenCount; i++)
            {
                m_TokenColours.Add(targetColours.GetRandom());
            }

            // 3) Initialise the tokens
            for (int i = 0; i < m_TokenCount; i++)
            {
                m_Tokens[i].SetColour(m_TokenColours[i], m_Symbols);
                m_Tokens[i].SetActive(true);
                var unit = Utilities.UnitOnEqualSpacedCircle(m_TokenCount, i);
                var pos = unit * m_BoundaryRadius;
                m_Tokens[i].Rect.anchoredPosition = pos;
                // OnTokenDropped puts a token that misses the target back at this stored position.
                m_Tokens[i].OriginalPosition = pos;
            }

            m_PatternFailure = false;
        }

        protected override void Update()
        {
            base.Update();

            if (m_RotateActive)
            {
                // Turns the rotater by m_RotateSpeed degrees per second, with m_Clockwise choosing
                // the sign. At speed 90 and 0.02 s per frame that is 1.8 degrees. ResetRotation is
                // applied to each token after the turn.
                var increment = Time.deltaTime * m_RotateSpeed;
                var dir = m_Clockwise ? 1 : -1;
                var rotation = new Vector3(0, 0, increment * dir);
                m_Rotater.eulerAngles += rotation;
                m_Tokens.ForEach(t => t.ResetRotation());
            }
        }

        private void GenerateNextTarget(Token token)
        {
            token.SetActive(false);

            // Removes one entry of the dropped colour whether or not it matches, so the pattern
            // still ends once every token has been dropped.
            m_TokenColours.Remove(token.Colour);

            if (token.Colour != m_TargetColour)
            {
                if (Multiplier == 1)
                {
                    PrefabSingleton<SFXManager>.Instance.IncorrectSmall();
                }
                else
                {
                    PrefabSingleton<SFXManager>.Instance.IncorrectBig();
                }

                // Subtracting the whole multiplier always lands on the floor of 1 in
                // DecreaseMultiplier; from 3, 3 - 3 = 0 becomes 1.
                DecreaseMultiplier(Multiplier);
                SetNextColour();

                // The reset token count only takes effect at the next GeneratePattern.
                m_TokenCount = m_MinTokens;
                m_PatternFailure = true;

                PlayPulse(false);
            }
            else
            {
                PrefabSingleton<SFXManager>.Instance.CorrectSmall();
                IncreaseScore();
                SetNextColour();
                PlayPulse(true);
            }
        }

        private void SetNextColour()
        {
            // With no colours left, the target keeps its last colour and OnTokenDropped handles
            // the end of the pattern.
            if (m_TokenColours.Count <= 0)
            {
                return;
            }

            SetTargetColour(m_TokenColours.GetRandom());
        }

        private void PulseTick(float t, RectTransform recTrans)
        {
            var scale = m_Target.localScale;
            scale.x = t;
            scale.y = t;
            recTrans.localScale = scale;
        }

        private void PlayPulse(bool correct)
        {
            var fx = correct ? m_FxSuccess : m_FxFail;
            fx.Play();
        }

        private void SetTargetColour(TokenColour tokenColour)
        {
            var colour = RGB.Get(tokenColour);
            m_TargetColour = tokenColour;
            m_ImgTarget.color = colour;
            m_ImgTargetSymbol.sprite = m_Symbols.Get(m_TargetColour);
        }
        
        private void SetAlphas(bool alphaOut)
        {
            // AlphaMin (0.2) dims the ring, target and tokens while the game is faded out, and
            // AlphaFull restores them.
            var alpha = alphaOut ? AlphaMin : AlphaFull;
            m_ImgRing.SetAlpha(alpha);
            m_ImgTarget.SetAlpha(alpha);
            m_Tokens.ForEach(t => t.Image.SetAlpha(alpha));
        }

        protected override void AlphaIn()
        {
            // Had some issue with a pattern finishing when timer runs out
            if (m_Hud.GameTimer.GetTimeLeft() > 1f)
            {
                // With one second or less left, nothing is restored, so rotation stays stopped and
                // the game stays faded until the timer ends.
                m_RotateActive = true;
                SetAlphas(false);
                GeneratePattern();
            }
        }

        protected override void AlphaOut()
        {
            m_RotateActive = false;
            SetAlphas(true);
        }

        private void OnTokenDropped(Token token, Interaction eventData)
        {
            // The target sits at the ring's centre, so offsetting the ring's anchored position by
            // the canvas centre puts it in the same space as the drop position.
            var targetPos = m_CanvasCenter + m_Ring.anchoredPosition;
            var dragPos = eventData.CurrentPos;

            var distance = Vector3.Distance(dragPos, targetPos);

            var tokenRadius = (token.Rect.sizeDelta.x * 0.5f);
            var targetRadius = (m_Target.sizeDelta.x * 0.5f);

            // A drop counts as a hit when the token and target circles touch or overlap. Widths of
            // 80 and 120 accept drops up to 40 + 60 = 100 units from the centre.
            if (distance <= tokenRadius + targetRadius)
            {
                // The count is checked before GenerateNextTarget removes the dropped colour, so
                // the else branch handles the last token of the pattern.
                if (m_TokenColours.Count > 1)
                {
                    GenerateNextTarget(token);
                }
                else
                {
                    GenerateNextTarget(token);

                    // Pattern was not a failure
                    if (!m_PatternFailure)
                    {
                        // After a clean pattern the token count grows toward its maximum. With
                        // minimum 4, increment 2 and maximum 7 it goes 4, 6, 7 and then stays at
                        // 7; the colour count below grows the same way.
                        if (m_TokenCount < m_MaxTokens)
                        {
                            m_TokenCount = Mathf.Min(m_TokenCount + m_TokenIncrement, m_MaxTokens);
                        }

                        PrefabSingleton<SFXManager>.Instance.CorrectBig();
                        IncreaseMultiplier();

                        if (m_ColourCount < m_MaxColours)
                        {
                            m_ColourCount = Mathf.Min(m_ColourCount + m_ColourIncrement, m_MaxColours);
                        }

                        AlphaOut();
                        PlayTextFeedback(MinigameSuccess.Success);
                        // AlphaIn is passed as the callback, so the new pattern is built after the
                        // player's success animation.
                        m_PlayerController.PlaySuccess(AlphaIn);
                    }
                    else
                    {
                        // A failed pattern resets the colour count here and the token count in
                        // GenerateNextTarget, so the next pattern starts at both minimums.
                        m_ColourCount = m_MinColours;
                        AlphaOut();
                        PlayTextFeedback(MinigameSuccess.Fail);
                        m_PlayerController.PlayFail(AlphaIn);
                    }
                }
            }
            else
            {
                token.Rect.localPosition = token.OriginalPosition;
            }
        }
    }
}
