// Engine stand-in: the rendering types the game names (renderers, materials, shaders, textures,
// sprites, meshes, cameras, projectors, gradients). Nothing is drawn: each keeps the state the game
// sets and reads. Textures hold their pixels, so what the game writes and reads back (SetPixel,
// ReadPixels, EncodeToPNG) is real; a camera's Render only clears its target to its background.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name. No shader files ship here, so each name is a blank shader.</summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                // Unity returns null for a shader name it cannot find; here no name ever gives
                // null, and each name is made once and cached, so later finds with it return the
                // same object.
                if (!s_Shaders.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    s_Shaders[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private Shader m_Shader;
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        // A blank material asset, as Resources hands out for missing art: a blank shader's.
        private Material() : this(Shader.Find("")) { }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return m_Offsets.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.zero; }
            set { m_Offsets["_MainTex"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return m_Scales.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.one; }
            set { m_Scales["_MainTex"] = value; }
        }

        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : Color.white;

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;

        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width => m_Width;
        public virtual int height => m_Height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private TextureFormat m_Format;

        // A blank texture asset, as Resources hands out for missing art.
        private Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and no mip levels are kept, while Unity builds them when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        /// <summary>Uploads to the graphics card on the engine; here the pixels are already where they are read from.</summary>
        public void Apply()
        {
        }

        /// <summary>Copies the pixels of the active render texture in source to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    // With no active render texture Unity reads from the screen; here there is no
                    // screen, so every pixel read is black.
                    Color c = rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : Color.black;
                    SetPixel(destX + x, destY + y, c);
                }
            }
        }

        /// <summary>The pixels as a PNG file (8 bits a channel; RGB24 without alpha).</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = m_Format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            var raw = new MemoryStream();
            // PNG rows run top to bottom; texture rows run bottom to top.
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    if (alpha) raw.WriteByte(c.a);
                }
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteInt(header, m_Width);
            WriteInt(header, m_Height);
            header.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Loads a PNG file's pixels (8 bits a channel: grey, grey and alpha, RGB, RGBA) and takes
        /// its size; false (texture unchanged) for any other data.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Unity also loads JPG data; here only a PNG signature is accepted, so JPG bytes give
            // false and leave the texture unchanged.
            if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
            int width = 0, height = 0, channels = 0;
            var packed = new MemoryStream();
            for (int i = 8; i + 8 <= data.Length;)
            {
                int length = ReadInt(data, i);
                string type = System.Text.Encoding.ASCII.GetString(data, i + 4, 4);
                if (type == "IHDR")
                {
                    width = ReadInt(data, i + 8);
                    height = ReadInt(data, i + 12);
                    int[] byType = { 1, 0, 3, 0, 2, 0, 4 };
                    channels = data[i + 16] == 8 && data[i + 17] < byType.Length ? byType[data[i + 17]] : 0;
                }
                else if (type == "IDAT")
                {
                    packed.Write(data, i + 8, length);
                }
                i += 12 + length;
            }
            if (width <= 0 || height <= 0 || channels == 0) return false;

            var raw = new MemoryStream();
            packed.Position = 0;
            using (var z = new ZLibStream(packed, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] bytes = raw.ToArray();
            int stride = width * channels;
            if (bytes.Length < height * (stride + 1)) return false;

            var pixels = new Color[width * height];
            var row = new byte[stride];
            var previous = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int filter = bytes[y * (stride + 1)];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? row[x - channels] : 0;
                    int b = previous[x];
                    int c = x >= channels ? previous[x - channels] : 0;
                    int p = a + b - c;
                    int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2
                        : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    row[x] = (byte)(bytes[y * (stride + 1) + 1 + x] + predictor);
                }
                for (int x = 0; x < width; x++)
                {
                    int o = x * channels;
                    byte grey = row[o];
                    var c32 = channels >= 3
                        ? new Color32(row[o], row[o + 1], row[o + 2], channels == 4 ? row[o + 3] : (byte)255)
                        : new Color32(grey, grey, grey, channels == 2 ? row[o + 1] : (byte)255);
                    // PNG rows run top to bottom; texture rows run bottom to top.
                    pixels[(height - 1 - y) * width + x] = c32;
                }
                byte[] swap = previous;
                previous = row;
                row = swap;
            }
            m_Width = width;
            m_Height = height;
            m_Format = channels == 4 || channels == 2 ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            m_Pixels = pixels;
            return true;
        }

        static int ReadInt(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        static void WriteInt(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { typeBytes, data })
            {
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(s, (int)~crc);
        }
    }

    public class RenderTexture : Texture
    {
        private Color[] m_Pixels;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            // depth and format are ignored: only one colour a pixel is held, with no depth buffer,
            // and the pixels exist only once Create, Clear or a camera render makes them.
            m_Width = width;
            m_Height = height;
        }

        internal Color GetPixel(int x, int y)
        {
            if (m_Pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height) return Color.clear;
            return m_Pixels[y * m_Width + x];
        }

        internal void Clear(Color color)
        {
            m_Pixels = m_Pixels ?? new Color[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = color;
        }

        /// <summary>Makes the pixels, cleared.</summary>
        public bool Create()
        {
            Clear(Color.clear);
            return true;
        }

        /// <summary>Frees the pixels; they come back (cleared) the next time the texture is drawn to.</summary>
        public void Release()
        {
            m_Pixels = null;
        }
    }

    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector4 m_Border;

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector4 border => m_Border;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // pivot is ignored and border stays zero, while Unity keeps the pivot on the sprite.
            return new Sprite { m_Texture = texture, m_Rect = rect };
        }
    }

    public class Mesh : Object
    {
        private int m_BlendShapeCount;

        /// <summary>
        /// Always 0 here, since this mesh holds no blend shapes and nothing can add them; Unity
        /// reports how many the mesh data has.
        /// </summary>
        public int blendShapeCount => m_BlendShapeCount;
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_SharedMaterial;
        private bool m_Instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>This renderer's own copy of its material (made on first use, as the engine does).</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    // A renderer with no material yet is blank art: it gets a blank material.
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material(Shader.Find("Standard"));
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_Instanced = true;
            }
        }

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] m_Bones = new Transform[0];
        private Mesh m_SharedMesh;

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value != null ? (Transform[])value.Clone() : new Transform[0]; }
        }

        public Transform rootBone { get; set; }
        public Bounds localBounds { get; set; }
        public SkinQuality quality { get; set; }

        /// <summary>The mesh drawn; a renderer with none yet is blank art and gets a blank mesh.</summary>
        public Mesh sharedMesh
        {
            // Unity gives null when no mesh has been set; here the first read makes and keeps an
            // empty mesh named after the renderer.
            get { return m_SharedMesh ?? (m_SharedMesh = new Mesh { name = name }); }
            set { m_SharedMesh = value; }
        }

        private Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) => m_BlendShapeWeights[index] = value;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float depth { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        /// <summary>Renders into targetTexture. Nothing is drawn here; a solid colour clear fills it with the background.</summary>
        public void Render()
        {
            // Any other clear flag leaves the target untouched, so a Skybox camera, which Unity
            // fills with the sky, changes no pixels here.
            if (targetTexture != null && clearFlags == CameraClearFlags.SolidColor)
            {
                targetTexture.Clear(backgroundColor);
            }
        }

        /// <summary>The ray from the camera through a screen point (pixels, origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width;
            float h = targetTexture != null ? targetTexture.height : Screen.height;
            float aspect = h > 0 ? w / h : 1f;
            float x = w > 0 ? position.x / w * 2f - 1f : 0f;
            float y = h > 0 ? position.y / h * 2f - 1f : 0f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = t.position + t.right * (x * orthographicSize * aspect) + t.up * (y * orthographicSize) + t.forward * nearClipPlane;
                return new Ray(origin, t.forward);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = (t.forward + t.right * (x * tan * aspect) + t.up * (y * tan)).normalized;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }
    }

    public class FlareLayer : Behaviour
    {
    }

    public class Projector : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 30f;
        public float aspectRatio { get; set; } = 1f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public Material material { get; set; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// No keys can be set on this gradient, so Evaluate always returns white; Unity's gradient
        /// takes colour and alpha keys.
        /// </summary>
        private Color[] m_Colors = { Color.white, Color.white };
        private float[] m_Times = { 0f, 1f };

        /// <summary>The colour at time (0 to 1), blended between the keys around it.</summary>
        public Color Evaluate(float time)
        {
            if (time <= m_Times[0]) return m_Colors[0];
            for (int i = 1; i < m_Times.Length; i++)
            {
                if (time <= m_Times[i])
                {
                    float span = m_Times[i] - m_Times[i - 1];
                    return Color.Lerp(m_Colors[i - 1], m_Colors[i], span > 0f ? (time - m_Times[i - 1]) / span : 1f);
                }
            }
            return m_Colors[m_Colors.Length - 1];
        }
    }
}
