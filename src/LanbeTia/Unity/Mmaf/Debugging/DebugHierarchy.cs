/*
 * Browses the running scene: a root list from Refresh, the children of a selected transform, the
 * components of an inspected transform, and the fields of a chosen component. Which view is shown
 * depends on m_Selected, m_Inspecting and m_Component, which the buttons in DrawTransform and
 * DrawComponent set and the Back button undoes. Each draw rebuilds the lists for the current view
 * and sizes a fixed-width scroll area from the item count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public class DebugHierarchy : DebugWindow
    {
        public override string Title
        {
            get { return "Hierarchy"; }
        }

        /// <summary>
        /// Root transforms as of the last Refresh; empty until it is pressed.
        /// </summary>
        private List<Transform> m_Objects;
        private Component m_Component;
        private Transform m_Selected;
        private bool m_Inspecting;
        private Vector2 m_ScrollPos;

        public DebugHierarchy()
        {
            m_Objects   = new List<Transform>();
            m_ScrollPos = Vector2.zero;
        }

        protected override void DrawWindow()
        {
            if (GUILayout.Button("Refresh", GUILayout.Width(400)))
            {
                // FindObjectsOfType returns active objects only; keeping those with no parent
                // gives the roots, which are then sorted with Comparisons.ByName.
                List<Transform> objects = Object.FindObjectsOfType<Transform>().ToList();
                List<Transform> top     = objects.FindAll(t => t.parent == null);
                top.Sort(Comparisons.ByName);
                m_Objects = top;
            }

            // Button width for the on/off buttons
            GUILayoutOption btnWidth = GUILayout.Width(50f);

            if (GUILayout.Button("<- Back", GUILayout.Width(400)))
            {
                // Back leaves the field view first. Otherwise it ends inspection and also moves
                // the selection up to its parent in the same click, and a root's null parent
                // returns to the root list.
                if (m_Component != null)
                {
                    m_Component = null;
                }
                else 
                {
                    if (m_Inspecting)
                    {
                        m_Inspecting = false;
                    }
                    if (m_Selected != null)
                    {
                        m_Selected = m_Selected.parent;
                    }
                }
            }

            var curFields     = new List<FieldInfo>();
            var curComponents = new List<Component>();

            // Number of options we have will determine the size of the window
            List<Transform> curObjects  = m_Objects;
            int curCount                = curObjects.Count;

            if (m_Selected != null)
            {
                curObjects = m_Selected.GetChildren();
                curCount   = curObjects.Count;
            }

            if (m_Inspecting)
            {
                curComponents = m_Selected.GetComponents<Component>().ToList();
                curCount      = curComponents.Count;
            }

            if (m_Component != null)
            {
                // Public and private instance fields are listed, but not static fields or
                // properties.
                BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                FieldInfo[] fields = m_Component.GetType().GetFields(flags);
                curFields = fields.ToList();
            }
            
            // Create a style for our buttons that are left-aligned
            GUIStyle style  = new GUIStyle(GUI.skin.button);
            style.alignment = TextAnchor.MiddleLeft;

            float yPos       = 280.0f;
            // The height allows two spare rows beyond the count: with 10 items and a 16-pixel line
            // height it is 12 × 24 = 288 plus the border.
            float totalHeight = (curCount + 2) * (style.lineHeight + 8) + style.border.vertical;
            var contentRect  = new Rect(0f, 0f, 900, totalHeight);
            var scrollViewRect = new Rect(0, yPos, contentRect.width, Game.TargetHeight - yPos);
            m_ScrollPos = GUI.BeginScrollView(scrollViewRect, m_ScrollPos, contentRect);

            GUILayout.BeginArea(contentRect);
            {
                // The field view wins over the component view, which wins over the transform list,
                // in the same order Back undoes them.
                if (m_Component != null)
                {
                    curFields.ForEach(p => DrawProperty(p, btnWidth, style));
                }
                else if (!m_Inspecting) 
                {
                    curObjects.ForEach(t => DrawTransform(t, btnWidth, style));
                }
                else 
                {
                    curComponents.ForEach(c => DrawComponent(c, btnWidth, style));
                }
            }
            GUILayout.EndArea();

            GUI.EndScrollView();
        }

        

        private void DrawTransform(Transform transform, GUILayoutOption btnWidth, GUIStyle style)
        {
            // A transform destroyed since the list was built compares equal to null in Unity;
            // drawing it clears the selection so the view falls back to the root list.
            if (transform == null)
            {
                m_Selected = null;
                return;
            }

            bool hasChildren = transform.childCount > 0;

            string name      = transform.name;
            if (hasChildren)
            {
                name = "-> " + name;
            }

            GUILayout.BeginHorizontal();

            bool isActive = transform.gameObject.activeSelf;
            if (GUILayout.Button((isActive ? "ON" : "OFF"), btnWidth))
            {
                // For objects named Singletons or DebugMenu the toggle does nothing, so they stay
                // active.
                if (transform.name != "Singletons" && transform.name != "DebugMenu")
                {
                    transform.SetActive(!isActive);
                }
            }
            if (GUILayout.Button(name, style, GUILayout.Width(250)))
            {
                // Only transforms with children can be opened; they are the ones marked with the
                // "-> " prefix.
                if (hasChildren)
                {
                    m_Selected = transform;
                }
            }

            if (GUILayout.Button("INSPECT", GUILayout.Width(80f)))
            {
                m_Selected   = transform;
                m_Inspecting = true;
            }

            GUILayout.EndHorizontal();
        }

        private void DrawComponent(Component component, GUILayoutOption btnWidth, GUIStyle style)
        {
            var behaviour = component as Behaviour;
            bool enabled = false;
            // Only a Behaviour has an enabled flag; other components always show OFF and their
            // button does nothing.
            if (behaviour != null)
            {
                enabled = behaviour.enabled;
            }

            GUILayout.BeginHorizontal();

            if (GUILayout.Button((enabled ? "ON" : "OFF"), btnWidth))
            {
                if (behaviour != null)
                {
                    behaviour.enabled = !enabled;
                }
            }
            if (GUILayout.Button(component.GetType().Name, style, GUILayout.Width(250)))
            {
                m_Component = component;
            }

            GUILayout.EndHorizontal();
        }

        private void DrawProperty(FieldInfo property, GUILayoutOption btnWidth, GUIStyle style)
        {
            // The value is read by reflection from m_Component; a null value shows the fallback
            // text, and the TextField's return is dropped, so edits are not written back.
            object o = property.GetValue(m_Component);

            GUILayout.BeginHorizontal();
            GUILayout.Label(property.Name);

            string label = "Could not get value";
            if (o != null)
            {
                label = o.ToString();
            }
            GUILayout.TextField(label);
            GUILayout.EndHorizontal();
        }
    }
}
