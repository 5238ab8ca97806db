/*
 * A coloured, draggable token for a minigame, with a symbol sprite picked by its colour.
 * Initialise supplies the ring geometry, the holding parent and the owning minigame, and links
 * drag begin, hold and end to Select, Move and Drop. Each of those acts only while the minigame is
 * Pressable. Select lifts the token to the holding parent and enlarges it. Move keeps it inside
 * the ring, and Drop plays an animation, returns it to its default parent and raises Dropped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class Token : MonoBehaviour
    {
        /// <summary>
        /// Starting from an empty delegate lets Drop raise the event with no subscribers.
        /// </summary>
        public event Action<Token, Interaction> Dropped = delegate { };

        public Vector3 OriginalPosition { get; set; }

        public RectTransform Rect { get; private set; }
        public TokenColour Colour { get; private set; }
        public Image Image { get; private set; }

        private Image m_ImgSymbol;
        private AnimationPlayer m_Player;

        private Transform m_DefaultParent;
        private Transform m_HoldingParent;
        private Minigame m_Minigame;

        private RectButton m_BtnDrag;

        private Vector2 m_CanvasCenter;
        private Vector2 m_RingPos;
        private float m_RingRadius;

        private void Awake()
        {
            Image = transform.FindComponent<Image>("BtnDrag/ImgBg");
            m_ImgSymbol = transform.FindComponent<Image>("BtnDrag/ImgSymbol");
            m_BtnDrag = transform.FindComponent<RectButton>("BtnDrag");
            m_Player = transform.GetComponent<AnimationPlayer>();
            Rect = transform.ToRect();
            // The parent at Awake is the one Drop restores.
            m_DefaultParent = Rect.parent;
        }

        public void Initialise(Vector3 ringPos, float radius, Vector2 center, Transform holdParent, Minigame minigame)
        {
            m_RingPos = ringPos;
            m_RingRadius = radius;
            m_CanvasCenter = center;
            m_HoldingParent = holdParent;
            m_Minigame = minigame;

            // Each call adds another set of listeners.
            m_BtnDrag.OnDrag.Begin.AddListener(Select);
            m_BtnDrag.OnDrag.Hold.AddListener(Move);
            m_BtnDrag.OnDrag.End.AddListener(Drop);
        }

        public void Disable()
        {
            transform.SetActive(false);
            m_Player.StopAnimations();
        }

        public void SetColour(TokenColour colour, TokenSymbols symbols)
        {
            Colour = colour;
            Image.color = RGB.Get(colour);
            m_ImgSymbol.sprite = symbols.Get(colour);
        }

        public void ResetRotation()
        {
            transform.rotation = Quaternion.identity;
        }

        public void Select(Interaction eventData)
        {
            if (m_Minigame.Pressable)
            {
                m_Player.StopAnimations();
                PrefabSingleton<SFXManager>.Instance.MinigameInteract();
                Rect.SetParent(m_HoldingParent);
                // The 1.3 scale is applied only when the Select animation ends.
                m_Player.Play("Select", () => Rect.SetScale(1.3f, 1.3f, 1f));
            }
        }

        public void Move(Interaction eventData)
        {
            if (m_Minigame.Pressable)
            {
                // m_RingPos is relative to the canvas centre, so the ring centre in pointer
                // coordinates is their sum. A pointer beyond the radius is projected onto the ring
                // edge: with the ring at the centre, radius 100 and the pointer 200 to the right,
                // the token goes to (100, 0). Inside the radius it follows the pointer's offset
                // from the centre.
                Vector2 ringPos = m_CanvasCenter + m_RingPos;
                float ringDistance = Vector3.Distance(eventData.CurrentPos, ringPos);

                if (ringDistance > m_RingRadius)
                {
                    Vector2 ringEdge = (eventData.CurrentPos - ringPos).normalized;
                    Vector2 pos = (ringEdge * m_RingRadius) + m_RingPos;

                    Rect.anchoredPosition = pos;
                }
                else
                {
                    Rect.anchoredPosition = eventData.CurrentPos - m_CanvasCenter;
                }
            }
        }

        public void Drop(Interaction eventData)
        {
            if (m_Minigame.Pressable)
            {
                m_Player.StopAnimations();
                // Reparenting, scale reset and the Dropped event all wait for the Drop animation,
                // so listeners see the token back at normal size under its default parent.
                m_Player.Play("Drop", new Action(() =>
                {
                    Rect.SetParent(m_DefaultParent);
                    Rect.localScale = Vector3.one;
                    Dropped(this, eventData);
                }));
            }
        }
    }

    [Serializable]
    public class TokenSymbols
    {
        [SerializeField] private Sprite m_Dumbbell;
        [SerializeField] private Sprite m_Fighter;
        [SerializeField] private Sprite m_Fist;
        [SerializeField] private Sprite m_HeartRate;
        [SerializeField] private Sprite m_Medal;
        [SerializeField] private Sprite m_Shield;
        [SerializeField] private Sprite m_YingYang;

        public Sprite Get(TokenColour colour)
        {
            // The mapping is set by this switch, not by field order: Red gets the yin-yang and
            // Yellow the shield. Colours without a case fall back to the dumbbell.
            switch (colour)
            {
                case TokenColour.Blue:
                    return m_Dumbbell;
                case TokenColour.DarkGrey:
                    return m_Fighter;
                case TokenColour.Green:
                    return m_Fist;
                case TokenColour.LightGrey:
                    return m_HeartRate;
                case TokenColour.Purple:
                    return m_Medal;
                case TokenColour.Red:
                    return m_YingYang;
                case TokenColour.Yellow:
                    return m_Shield;
                default:
                    return m_Dumbbell;
            }
        }
    }
}
