// Engine stand-in: the UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage) and the mesh
// helper types. Nothing is drawn; each component keeps the state the game sets and reads.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;

        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero };
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    /// <summary>The vertices a graphic builds for its mesh.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public void Clear()
        {
            m_Vertices.Clear();
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            m_Vertices.AddRange(verts);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected static Material s_DefaultUI = new Material(Shader.Find("UI/Default"));

        protected Material m_Material;
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : s_DefaultUI; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Marks the mesh for a rebuild. The engine rebuilds it (OnPopulateMesh) when the canvas draws; nothing draws here.</summary>
        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField]
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;

        // No font metrics here: a glyph is taken as half the font size wide and a line as the font
        // size high; rich text tags take no room.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in Lines()) widest = Mathf.Max(widest, line.Length * fontSize * 0.5f);
                return widest;
            }
        }

        public float preferredHeight => m_Text.Length == 0 ? 0f : Lines().Length * fontSize;

        private string[] Lines() => Regex.Replace(m_Text, "<[^<>]*>", "").Split('\n');
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private Sprite m_Sprite;
        private bool m_SpriteSet;
        private float m_FillAmount = 1f;

        /// <summary>The sprite shown. On a blank placeholder object, the sprite its scene would have given it is blank art.</summary>
        public Sprite sprite
        {
            get
            {
                if (!m_SpriteSet)
                {
                    m_SpriteSet = true;
                    if (m_Sprite == null && Placeholder.Is(gameObject)) m_Sprite = Sprite.Create(null, new Rect(0, 0, 0, 0), new Vector2(0.5f, 0.5f));
                }
                return m_Sprite;
            }
            set
            {
                m_Sprite = value;
                m_SpriteSet = true;
            }
        }

        public Type type { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public bool fillClockwise { get; set; } = true;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
