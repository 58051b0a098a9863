// Stand-in for Unity's rendering types (textures, sprites, materials, renderers, fonts, TextMesh): they hold what the game sets and reads; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    /// <summary>A CPU-side pixel array of 8 bits per channel; Apply stands for the upload to the GPU.</summary>
    public class Texture2D : Texture
    {
        int _width, _height;
        Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Reinitialize(width, height);
        }

        public override int width => _width;
        public override int height => _height;
        public TextureFormat format { get; private set; }

        /// <summary>Resizes the texture; its pixels become clear.</summary>
        public bool Reinitialize(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException($"Texture size {width}x{height} is invalid.");
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
            return true;
        }

        public void SetPixel(int x, int y, Color color) => _pixels[Index(x, y)] = Quantize(color);

        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];

        /// <summary>Sets every pixel, row by row from the bottom left; the array must hold width * height colors.</summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
                throw new ArgumentException($"SetPixels called with {colors?.Length ?? 0} colors for a {_width}x{_height} texture.");
            for (int i = 0; i < colors.Length; i++) _pixels[i] = Quantize(colors[i]);
        }

        /// <summary>Stands for the upload to the GPU; nothing is drawn.</summary>
        public void Apply() { }

        /// <summary>Coordinates outside the texture wrap around, as in Unity's default Repeat mode.</summary>
        int Index(int x, int y) => Wrap(y, _height) * _width + Wrap(x, _width);

        static int Wrap(int value, int size) => ((value % size) + size) % size;

        static Color Quantize(Color c) => new Color(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));

        static float Byte(float value) => (float)Math.Round(Mathf.Clamp01(value) * 255f) / 255f;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>The sprite's area of the texture, in pixels.</summary>
        public Rect rect { get; private set; }

        /// <summary>The pivot in pixels from the rect's bottom left corner.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <summary>The sprite's extent in local units around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>A sprite of part of a texture; pivot is relative to the rect (0..1). Null, with an error, when the rect leaves the texture.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (IsNull(texture)) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.width <= 0 || rect.height <= 0
                || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError($"Could not create sprite: rect {rect} is outside the {texture.width}x{texture.height} texture.");
                return null;
            }
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>Every shader name is found: the stand-in has no shader code.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy of another material, with its shader and properties.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, float> pair in source._floats) _floats[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;

        /// <summary>Nothing is drawn, so a texture property is not kept.</summary>
        public void SetTexture(string name, Texture value) { }
    }

    /// <summary>A Component with its own enabled flag, as in Unity (not a Behaviour).</summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material m_SharedMaterial;
        [NonSerialized] Material _instance;

        internal Renderer() => m_SharedMaterial = DefaultMaterial;

        /// <summary>The material a renderer of this kind starts with, as Unity gives a new SpriteRenderer "Sprites-Default".</summary>
        internal virtual Material DefaultMaterial => null;

        static readonly Dictionary<string, Material> _defaults = new Dictionary<string, Material>();

        /// <summary>One material of that name shared by every renderer that starts with it.</summary>
        internal static Material BuiltIn(string name, string shader)
        {
            if (!_defaults.TryGetValue(name, out Material m)) _defaults[name] = m = new Material(Shader.Find(shader)) { name = name };
            return m;
        }

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value ?? "Default";
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set => m_SharedMaterial = value;
        }

        /// <summary>This renderer's own copy of sharedMaterial, made on first read; it then becomes the shared material too.</summary>
        public Material material
        {
            get
            {
                if (m_SharedMaterial == null) return null;
                if (!ReferenceEquals(m_SharedMaterial, _instance))
                {
                    _instance = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
                    m_SharedMaterial = _instance;
                }
                return _instance;
            }
            set => m_SharedMaterial = _instance = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        internal override Material DefaultMaterial => BuiltIn("Sprites-Default", "Sprites/Default");

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class SpriteMask : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        internal override Material DefaultMaterial => BuiltIn("Sprites-Mask", "Sprites/Mask");

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    /// <summary>The renderer a TextMesh draws with.</summary>
    public class MeshRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] bool m_EnableEmission = true;

        /// <summary>Whether the system emits new particles.</summary>
        public bool enableEmission
        {
            get => m_EnableEmission;
            set => m_EnableEmission = value;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] Camera m_WorldCamera;

        public Camera worldCamera
        {
            get => m_WorldCamera;
            set => m_WorldCamera = value;
        }
    }

    public struct CharacterInfo
    {
        /// <summary>The character's code.</summary>
        public int index;
        public Rect uv;
        public Rect vert;
        int _advance;

        /// <summary>Pixels from this character's origin to the next one's.</summary>
        public int advance
        {
            get => _advance;
            set => _advance = value;
        }
    }

    public sealed class Font : Object
    {
        CharacterInfo[] _characterInfo = new CharacterInfo[0];

        public Font() { }

        public Font(string name) => this.name = name;

        /// <summary>The glyph table: read as a copy, so changes take effect only when an array is assigned back.</summary>
        public CharacterInfo[] characterInfo
        {
            get => (CharacterInfo[])_characterInfo.Clone();
            set => _characterInfo = value == null ? new CharacterInfo[0] : (CharacterInfo[])value.Clone();
        }

        public Material material { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize;
        [SerializeField] TextAnchor m_Anchor = TextAnchor.UpperLeft;
        [SerializeField] Color m_Color = Color.white;

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public Font font
        {
            get => m_Font;
            set => m_Font = value;
        }

        /// <summary>0 means the font's own size.</summary>
        public int fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        public TextAnchor anchor
        {
            get => m_Anchor;
            set => m_Anchor = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }
}
