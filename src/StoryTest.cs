/*
 * Draws an immediate-mode GUI for browsing story maps. It first shows a button per map, then the
 * chosen map's nodes and links above a horizontal scrollbar, plus a cost box for the clicked node.
 * The selected map, selected node and scroll offset persist in fields between OnGUI calls. Every
 * drawn x position is shifted left by the scroll offset.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

/// <summary>
/// Tests the implementation of the story mode.
/// </summary>
public class StoryTest : MonoBehaviour
{
    private const float BarHeight = 16f;
    private const float Width = 200f;
    private const float Height = 50f;

    private Texture2D m_Tex = null;
    private StoryData m_Story = null;
    private MapSection m_Map = null;
    private MapNode m_Node = null;
    private float m_Scroll = 0f;

    private void Start()
    {
        m_Story = Data.Instance.Story;
    }

    private void OnEnable()
    {
        // A 1x1 grey texture that DrawLine stretches into each link. OnDisable destroys it, so it
        // is rebuilt whenever the component is enabled.
        m_Tex = new Texture2D(1, 1);
        m_Tex.SetPixel(0, 0, Color.grey);
        m_Tex.wrapMode = TextureWrapMode.Repeat;
        m_Tex.Apply();
    }

    private void OnDisable()
    {
        Object.Destroy(m_Tex);
    }

    private void OnGUI()
    {
        GUILayoutOption height = GUILayout.Height(Height);
        GUILayoutOption width = GUILayout.Width(Width);

        if (m_Map == null)
        {
            m_Story.Maps.ForEach(m =>
            {
                if (GUILayout.Button(m.Id, width, height))
                {
                    m_Map = m;
                }
            });
        }
        else
        {
            DrawBgs();

            if (GUILayout.Button("<", width, height))
            {
                m_Node = null;
                m_Map = null;
                // Returning here skips drawing the map in the frame the back button was pressed.
                return;
            }

            GUILayout.Box(m_Map.Id, width, height);

            // Draw our map.
            Rect scrollRect = new Rect(0, Screen.height - BarHeight, Screen.width, BarHeight);
            // The scroll range runs from 0 to 2400 minus the screen width, so a 1920-wide screen
            // scrolls from 0 to 480.
            m_Scroll = GUI.HorizontalScrollbar(scrollRect, m_Scroll, 256, 0, 2400 - Screen.width);
            List<MapNode> nodes = m_Map.Nodes;
            // Lines are drawn before nodes so the node buttons paint over them.
            nodes.ForEach(DrawLine);
            nodes.ForEach(DrawNode);
        }

        // Draw our test GUI.
        if (m_Node != null)
        {
            float x = Screen.width - Width;
            float y = Screen.height - Height - BarHeight;
            string cost = m_Node.Cost.Price.ToString("N0") + " " + m_Node.Cost.Type;
            GUI.Box(new Rect(x, y, Width, Height), "Cost: " + cost);
        }
    }

    private void DrawBgs()
    {

    }

    private void DrawNode(MapNode node)
    {
        if (node != null)
        {
            float x = node.Position.x - m_Scroll;

            Rect nodeRect = new Rect(x, node.Position.y, Height, Height);
            // The type-name label sits 32 pixels above the node and 25 pixels to its left, and is
            // 100 pixels wide.
            Rect boxRect = new Rect(x - 25, node.Position.y - 32, 100, 32);

            GUI.Box(boxRect, node.GetType().Name);
            if (GUI.Button(nodeRect, node.Id))
            {
                m_Node = node;
            }
        }
    }

    private void DrawLine(MapNode node)
    {
        if (node != null)
        {
            node.NextNodes.ForEach(n =>
            {
                DrawLine(node, n);
            });
        }
    }

    private void DrawLine(MapNode from, MapNode to)
    {
        Vector2 fVector = from.Position;
        Vector2 tVector = to.Position;

        fVector.x -= m_Scroll;
        tVector.x -= m_Scroll;

        // Adding 25, half the 50-pixel node square, moves both ends of the line to the node
        // centres.
        fVector.x += 25;
        fVector.y += 25;
        tVector.x += 25;
        tVector.y += 25;

        DrawLine(fVector, tVector, 2);
    }

    private void DrawLine(Vector2 start, Vector2 end, int width)
    {
        Vector2 difference = end - start;
        // Atan returns only -90 to 90 degrees, so a leftward line gets 180 added: dx -10 with dy 0
        // ends at 180.
        float angle = Mathf.Rad2Deg * Mathf.Atan(difference.y / difference.x);

        if (difference.x < 0)
        {
            angle += 180;
        }

        // The strip is shifted up by half its width so it straddles the line.
        int offset = Mathf.CeilToInt(width / 2);

        GUIUtility.RotateAroundPivot(angle, start);
        GUI.DrawTexture(new Rect(start.x, start.y - offset, difference.magnitude, width), m_Tex);
        // Rotating back by the same angle restores the GUI matrix for later controls.
        GUIUtility.RotateAroundPivot(-angle, start);
    }
}
