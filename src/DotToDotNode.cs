/*
 * Drives one dot of a dot-to-dot UI puzzle: it keeps an ordered list of links to other nodes,
 * draws a line for each and shows an arrow toward the link still to be made. Callers add targets
 * with Link, then call ConnectLines, which clones the Line template once per link and aims the
 * arrow through UpdateArrow. Each IncreaseConnection moves m_Current on to the next link, re-aims
 * or hides the arrow and turns the next not-yet-green line green. ChangeState and SetSymbol pick
 * colours and which images show, and Reset returns the node to a blank state while keeping its
 * links.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DotToDotNode : MonoBehaviour
{
    public enum State
    {
        None,
        Next,
        Complete,
        Failed
    }

    public enum Symbol
    {
        None,
        First,
        Last
    }

    [SerializeField]
    private Transform m_LineParent;
    /// <summary>
    /// Targets in the order they must be connected; m_Current indexes the one due next.
    /// </summary>
    private List<DotToDotNode> m_Connection = null;
    private List<GameObject> m_Lines = null;
    /// <summary>
    /// Parallel to m_Lines: entry i is the Image found under line i, kept so SetAlpha does not have
    /// to search the line objects again.
    /// </summary>
    private List<Image> m_ImgLines = null;
    private RectTransform m_BaseNode = null;
    private RectTransform m_Line = null;
    private RectTransform m_ImgNext = null;
    private RectButton m_RectButton = null;
    private Transform m_Arrow = null;
    private Image m_ImgBg = null;
    private Image m_ImgFirst = null;
    private Image m_ImgLast = null;
    private Image m_ImgArrow = null;
    private State m_State = State.None;
    private int m_Current = 0;

    // Hit box
    private Vector2 m_SmallSize = Vector2.zero;
    private Vector2 m_NormalSize = Vector2.zero;

    public int Index { get; private set; }


    void Awake()
    {
        m_Arrow = transform.FindChild("Arrow");
        m_Line = transform.FindRect("Line");

        m_BaseNode = transform.FindRect("Nodes");
        m_ImgBg = m_BaseNode.FindComponent<Image>("ImgBg");
        m_ImgFirst = m_BaseNode.FindComponent<Image>("ImgFirst");
        m_ImgLast = m_BaseNode.FindComponent<Image>("ImgLast");
        m_ImgNext = m_BaseNode.FindRect("ImgNext");
        m_ImgArrow = m_Arrow.FindComponent<Image>("Img");

        m_Connection = new List<DotToDotNode>();
        m_Lines = new List<GameObject>();
        m_ImgLines = new List<Image>();
        m_RectButton = transform.GetComponent<RectButton>();
        m_NormalSize = transform.GetRect().sizeDelta;
        // The small hit box is 35% of the node's own size, e.g. 100 x 100 becomes 35 x 35;
        // SetHitBox switches between the two.
        m_SmallSize = m_NormalSize * 0.35f;

        // Start blank: first link due, no symbols, arrow hidden, white state.
        ResetConnection();
        SetSymbol(Symbol.None);
        ToggleArrow(false);
        ChangeState(State.None);
    }

    public void SetIndex(int index)
    {
        Index = index;
        name = Index.ToString();
    }

    private void SetColour(Color colour, bool colourArrow, bool updateLine, bool keepAlpha = false)
    {
        // With keepAlpha the background's current alpha is reused for all three node images and
        // the arrow keeps its own alpha, so only the hue changes.
        float alpha = keepAlpha ? m_ImgBg.color.a : colour.a;
        Color newColour = new Color(colour.r, colour.g, colour.b, alpha);
        m_ImgBg.color = newColour;
        m_ImgFirst.color = newColour;
        m_ImgLast.color = newColour;

        if(colourArrow)
        {
            float alphaArrow = keepAlpha ? m_ImgArrow.color.a : colour.a;
            m_ImgArrow.color = new Color(colour.r, colour.g, colour.b, alphaArrow);
        }

        if(updateLine)
        {
            SetLineColour(colour);
        }
    }

    private void SetLineColour(Color colour)
    {
        // Only need to change one
        for(int i = 0; i < m_Lines.Count; ++i)
        {
            // Lines are checked in creation order and only the first one not already in this
            // colour is changed, so each call colours one more line; if every line already
            // matches, nothing changes.
            Image img = m_Lines[i].GetComponentInChildren<Image>();

            if(img.color != colour)
            {
                img.color = colour;
                break;
            }
        }
    }

    public void SetHitBox(bool normal)
    {
        Vector2 newSize = normal ? m_NormalSize : m_SmallSize;
        // Hit box depth stays fixed at 1.
        m_RectButton.HitBox.size = new Vector3(newSize.x, newSize.y, 1.0f);
    }

    public void SetSymbol(Symbol symbol)
    {
        switch(symbol)
        {
            case Symbol.None:
                m_ImgFirst.SetActive(false);
                m_ImgLast.SetActive(false);
                m_ImgNext.SetActive(false);
                m_ImgBg.SetActive(true);
                break;

            // First leaves the background and next marker as they are, while Last hides the
            // background so only the end symbol shows.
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

    public void SetAlpha(float alpha)
    {
        m_ImgBg.SetAlpha(alpha);
        m_ImgFirst.SetAlpha(alpha);
        m_ImgLast.SetAlpha(alpha);
        m_ImgArrow.SetAlpha(alpha);
        m_ImgLines.ForEach(l => l.SetAlpha(alpha));
    }

    public void ChangeState(State state, bool updateLine = false)
    {
        m_State = state;
        // The next marker is hidden first and only State.Next turns it back on.
        m_ImgNext.SetActive(false);

        switch(m_State)
        {
            case State.None:
                SetColour(Color.white, true, updateLine);
                m_ImgBg.SetActive(true);
                break;

            case State.Complete:
                SetColour(Color.green, true, updateLine);
                m_ImgBg.SetActive(true);
                break;

            // Failed changes colour only and leaves the background's visibility as it was.
            case State.Failed:
                SetColour(Color.red, true, updateLine);
                break;

            // Next swaps the background and any Last symbol for the next marker.
            case State.Next:
                SetColour(Color.white, true, updateLine);
                m_ImgBg.SetActive(false);
                m_ImgLast.SetActive(false);
                m_ImgNext.SetActive(true);
                break;
        }
    }

    public void Reset()
    {
        // m_Connection is kept, so ConnectLines can draw the same links again later.
        ResetConnection();
        ToggleArrow(false);
        ClearLines();
        ChangeState(State.None);
    }

    /// <summary>
    /// Returns null once every link has been made, which UpdateArrow takes as the cue to hide the
    /// arrow.
    /// </summary>
    private DotToDotNode CurrentConnection()
    {
        // End of the list
        if(m_Current >= m_Connection.Count)
        {
            return null;
        }

        return m_Connection[m_Current];
    }

    public void IncreaseConnection()
    {
        // With three links, the third call leaves m_Current at 3, hides the arrow and has turned
        // all three lines green.
        m_Current++;
        UpdateArrow();
        SetLineColour(Color.green);
    }

    public void ResetConnection()
    {
        m_Current = 0;
    }

    public void Unlink()
    {
        // Lines already built stay until ClearLines, and m_Current is left unchanged.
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

    public void UpdateArrow()
    {
        // Arrow should hide when all nodes have been made a connection
        DotToDotNode other = CurrentConnection();

        if(other == null)
        {
            ToggleArrow(false);
            return;
        }

        // Rotate towards connection
        ToggleArrow(true);
        Vector3 dir = (other.transform.localPosition - transform.localPosition);
        dir.Normalize();
        float angle = dir.GetAngle(Vector3.up, Vector3.back);
        m_Arrow.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);

        // Rotate symbol end
        m_ImgFirst.rectTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
    }

    public void ConnectLines()
    {
        // Find scale difference
        Canvas canvas = transform.parent.GetComponentInParent<Canvas>();
        float scale = canvas.transform.localScale.x;

        for(int i = 0; i < m_Connection.Count; ++i)
        {
            DotToDotNode other = m_Connection[i];
            Vector3 dir = (other.transform.localPosition - transform.localPosition);
            float distance = (other.transform.position - transform.position).magnitude / scale;
            dir.Normalize();

            float angle = dir.GetAngle(Vector3.up, Vector3.back);

            RectTransform line = Utilities.Clone<RectTransform>(m_Line.gameObject);
            // The clone starts at the template's world position and keeps it when reparented, so
            // it grows from this node; width comes from the template and height from the distance,
            // so the rotated line reaches the target.
            line.transform.position = m_Line.transform.position;
            line.SetParent(m_LineParent, true);
            line.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
            line.localScale = Vector3.one;
            line.sizeDelta = new Vector2(m_Line.sizeDelta.x, distance);
            m_Lines.Add(line.gameObject);
            m_ImgLines.Add(line.GetComponentInChildren<Image>());
        }

        // Lines are appended to m_Lines, which only ClearLines empties.
        UpdateArrow();
    }

    public void ClearLines()
    {
        for(int i = 0; i < m_Lines.Count; ++i)
        {
            // Destroy removes each clone at the end of the frame; the lists are emptied at once so
            // nothing keeps referring to them.
            Destroy(m_Lines[i]);
        }

        m_Lines.Clear();
        m_ImgLines.Clear();
    }
}
