/*
 * Drives one dot of a connect-the-dots board on a UI canvas. It keeps an ordered list of linked
 * nodes and an index into that list, draws a cloned line image toward each linked node, and points
 * an arrow at the node the index selects. Callers link nodes with Link and build the lines with
 * ConnectLines. They then step through the links with IncreaseConnection, which advances the
 * index, re-aims the arrow and turns the next line green. ChangeState and SetSymbol choose which
 * child images show and in what colour, and Reset returns the node to its first link with no lines
 * and the white None state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class DotToDotNode : MonoBehaviour
    {
        public enum State { None, Next, Complete, Failed, Last }
        public enum Symbol { None, First, Last }

        /// <summary>
        /// Parent that the cloned lines are moved under in ConnectLines; the template m_Line stays
        /// under this node.
        /// </summary>
        [SerializeField] private Transform m_LineParent;

        /// <summary>
        /// Linked nodes in the order they were added; m_Current indexes into this list to pick the
        /// one the arrow points at.
        /// </summary>
        private List<DotToDotNode> m_Connection;
        /// <summary>
        /// Line objects made by ConnectLines, with each one's Image found once so SetAlpha need not
        /// search again; ClearLines empties both lists together.
        /// </summary>
        private List<GameObject> m_Lines;
        private List<Image> m_ImgLines;

        private RectTransform m_BaseNode;
        private RectTransform m_Line;
        private RectTransform m_ImgNext;
        private SphereCollider m_Collider;
        private UiEffect m_FxSuccess;

        private Transform m_Arrow;
        private Image m_ImgBg;
        private Image m_ImgFirst;
        private Image m_ImgLast;
        private Image m_ImgArrow;

        private State m_State;

        /// <summary>
        /// Index of the current link. It may equal m_Connection.Count, which means every link is
        /// done and CurrentConnection returns null.
        /// </summary>
        private int m_Current;
        /// <summary>
        /// Collider radii for SetHitBox: the radius set on the prefab, and 35% of it, so 0.5 gives
        /// 0.175.
        /// </summary>
        private float m_SmallSize;
        private float m_NormalSize;

        public int Index { get; private set; }

        /// <summary>
        /// Finds child parts by name, so the hierarchy must hold Arrow/Img, Line and Nodes with
        /// ImgBg, ImgFirst, ImgLast and ImgNext, plus a SphereCollider on this object. The last
        /// calls leave the node with no symbol, no arrow and the white None state.
        /// </summary>
        private void Awake()
        {
            m_Arrow = transform.FindChild("Arrow");
            m_Line = transform.FindRect("Line");
            m_BaseNode = transform.FindRect("Nodes");
            m_ImgBg = m_BaseNode.FindComponent<Image>("ImgBg");
            m_ImgFirst = m_BaseNode.FindComponent<Image>("ImgFirst");
            m_ImgLast = m_BaseNode.FindComponent<Image>("ImgLast");
            m_ImgNext = m_BaseNode.FindRect("ImgNext");
            m_ImgArrow = m_Arrow.FindComponent<Image>("Img");
            m_FxSuccess = m_BaseNode.GetComponentInChildren<UiEffect>();
            
            m_Connection = new List<DotToDotNode>();
            m_Lines = new List<GameObject>();
            m_ImgLines = new List<Image>();

            m_Collider = transform.GetComponent<SphereCollider>();
            m_NormalSize = m_Collider.radius;
            m_SmallSize = m_NormalSize * 0.35f;

            ResetConnection();
            SetSymbol(Symbol.None);
            ToggleArrow(false);
            ChangeState(State.None, false);
        }

        /// <summary>
        /// Also renames the GameObject to the index, so index 3 shows as "3" in the hierarchy.
        /// </summary>
        public void SetIndex(int index)
        {
            Index = index;
            name = Index.ToString();
        }

        public void PlaySuccess()
        {
            m_FxSuccess.Play();
        }

        /// <summary>
        /// With keepAlpha the images take only the new RGB and keep their current alpha, so a fade
        /// set by SetAlpha is not undone; the arrow keeps its own alpha the same way.
        /// </summary>
        private void SetColour(Color colour, bool colourArrow, bool updateLine, bool keepAlpha = false)
        {
            float alpha = keepAlpha ? m_ImgBg.color.a : colour.a;
            Color ncolour = new Color(colour.r, colour.g, colour.b, alpha);
            m_ImgBg.color = ncolour;
            m_ImgFirst.color = ncolour;
            m_ImgLast.color = ncolour;

            if (colourArrow)
            {
                alpha = keepAlpha ? m_ImgArrow.color.a : colour.a;
                m_ImgArrow.color = new Color(colour.r, colour.g, colour.b, alpha);
            }

            if (updateLine) SetLineColour(colour);
        }

        /// <summary>
        /// Recolours only the first line whose colour differs from the target and then stops. Each
        /// call therefore turns one more line the new colour, in list order, and does nothing once
        /// every line matches.
        /// </summary>
        private void SetLineColour(Color colour)
        {
            for (int i = 0; i < m_Lines.Count; i++)
            {
                Image img = m_Lines[i].GetComponentInChildren<Image>();
                if (img.color != colour)
                {
                    img.color = colour;
                    break;
                }
            }
        }

        public void SetHitBox(bool normal)
        {
            float radius = normal ? m_NormalSize : m_SmallSize;
            m_Collider.radius = radius;
        }

        /// <summary>
        /// None hides every symbol, ImgNext included, and shows the plain background. First leaves
        /// the background as it is, while Last hides it so only the end marker shows.
        /// </summary>
        public void SetSymbol(Symbol symbol)
        {
            switch (symbol)
            {
                case Symbol.None:
                    m_ImgFirst.SetActive(false);
                    m_ImgLast.SetActive(false);
                    m_ImgNext.SetActive(false);
                    m_ImgBg.SetActive(true);
                    break;
                case Symbol.First:
                    m_ImgFirst.SetActive(true);
                    m_ImgLast.SetActive(false);
                    break;
                case Symbol.Last:
                    m_ImgFirst.SetActive(false);
                    m_ImgLast.SetActive(true);
                    m_ImgBg.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Fades every image, each drawn line included, to the same alpha without changing its
        /// colour.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            m_ImgBg.SetAlpha(alpha);
            m_ImgFirst.SetAlpha(alpha);
            m_ImgLast.SetAlpha(alpha);
            m_ImgArrow.SetAlpha(alpha);

            m_ImgLines.ForEach(l => l.SetAlpha(alpha));
        }

        /// <summary>
        /// ImgNext is hidden first and shown again only for Next. None, Next and Last use white,
        /// Complete green and Failed red, arrow included, and Failed keeps whatever background
        /// visibility the node had. Lines change only when updateLine is true, and then only one
        /// line.
        /// </summary>
        public void ChangeState(State state, bool updateLine = false)
        {
            m_State = state;
            m_ImgNext.SetActive(false);
            switch (m_State)
            {
                case State.None:
                    SetColour(Color.white, true, updateLine);
                    m_ImgBg.SetActive(true);
                    break;
                case State.Complete:
                    SetColour(Color.green, true, updateLine);
                    m_ImgBg.SetActive(true);
                    break;
                case State.Failed:
                    SetColour(Color.red, true, updateLine);
                    break;
                case State.Next:
                    SetColour(Color.white, true, updateLine);
                    m_ImgBg.SetActive(false);
                    m_ImgLast.SetActive(false);
                    m_ImgNext.SetActive(true);
                    break;
                case State.Last:
                    SetColour(Color.white, true, updateLine);
                    m_ImgFirst.SetActive(false);
                    m_ImgLast.SetActive(true);
                    m_ImgBg.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// The link list itself is kept; only the index, arrow, drawn lines and state are reset, so
        /// ConnectLines can draw the same links again.
        /// </summary>
        public void Reset()
        {
            ResetConnection();
            ToggleArrow(false);
            ClearLines();
            ChangeState(State.None, false);
        }

        private DotToDotNode CurrentConnection()
        {
            // Returns null once the index has moved past the last link, for example index 2 with
            // two links.
            return (m_Current < m_Connection.Count) ? m_Connection[m_Current] : null;
        }

        /// <summary>
        /// Steps to the next link. The arrow re-aims, or hides if no link remains, and one more
        /// line in list order turns green.
        /// </summary>
        public void IncreaseConnection()
        {
            m_Current++;
            UpdateArrow();
            SetLineColour(Color.green);
        }

        public void ResetConnection()
        {
            m_Current = 0;
        }

        /// <summary>
        /// Replaces the link list with a new empty one and hides the arrow.
        /// </summary>
        public void Unlink()
        {
            m_Connection = new List<DotToDotNode>();
            ToggleArrow(false);
        }

        public void Link(DotToDotNode node)
        {
            m_Connection.Add(node);
        }

        public void ToggleArrow(bool state)
        {
            m_Arrow.SetActive(state);
        }

        /// <summary>
        /// Turns the arrow, and the first-symbol image with it, toward the current link by the
        /// angle UnityExtensions.GetAngle gives between the direction and up about the back axis.
        /// Both positions are local, which match up only when both nodes share a parent.
        /// </summary>
        public void UpdateArrow()
        {
            DotToDotNode cNode = CurrentConnection();

            if (cNode == null)
            {
                ToggleArrow(false);
                return;
            }

            ToggleArrow(true);
            Vector3 dir = (cNode.transform.localPosition - transform.localPosition);
            dir.Normalize();
            float angle = UnityExtensions.GetAngle(dir, Vector3.up, Vector3.back);
            m_Arrow.localRotation = Quaternion.Euler(0, 0, angle);

            m_ImgFirst.rectTransform.localRotation = Quaternion.Euler(0, 0, angle);
        }

        public void ConnectLines()
        {
            Canvas canvas = transform.parent.GetComponentInParent<Canvas>();
            float scale = canvas.transform.localScale.x;

            for (int i = 0; i < m_Connection.Count; i++)
            {
                DotToDotNode node = m_Connection[i];

                Vector3 dir = (node.transform.localPosition - transform.localPosition);
                float length = (node.transform.position - transform.position).magnitude / scale;
                dir.Normalize();

                float angle = UnityExtensions.GetAngle(dir, Vector3.up, Vector3.back);

                RectTransform line = Utilities.Clone<RectTransform>(m_Line.gameObject);
                line.transform.position = m_Line.transform.position;
                // true keeps the world position just set while the parent changes.
                line.SetParent(m_LineParent, true);
                line.localRotation = Quaternion.Euler(0, 0, angle);
                // Reparenting with world position kept may change local scale, so it is set back
                // to one and the size is given in canvas units.
                line.localScale = Vector3.one;
                line.sizeDelta = new Vector2(m_Line.sizeDelta.x, length);

                m_Lines.Add(line.gameObject);
                m_ImgLines.Add(line.GetComponentInChildren<Image>());
            }

            UpdateArrow();
        }

        /// <summary>
        /// Destroys the line objects and empties both lists, so SetAlpha and SetLineColour stop
        /// touching them.
        /// </summary>
        public void ClearLines()
        {
            for (int i = 0; i < m_Lines.Count; i++)
            {
                Destroy(m_Lines[i]);
            }
            m_Lines.Clear();
            m_ImgLines.Clear();
        }
    }
}
