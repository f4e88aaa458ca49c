// Stand-in for Unity's rendering parts (Camera, renderers, TextMesh, Sprite, Texture2D, Material), written from what
// the game's scripts call. Not Unity's code: nothing is drawn; the parts keep their values, and the camera maps world
// and screen points orthographically onto Screen.width x Screen.height.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking down +z, unrotated.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera on an active object, else the first enabled camera,
        /// else null.</summary>
        public static Camera main
        {
            get
            {
                var cams = Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabledFlag).ToList();
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        float HalfHeight => orthographicSize;
        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        /// <summary>Screen pixels (0,0 bottom left); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - c.x) / HalfWidth * (Screen.width / 2f),
                Screen.height / 2f + (position.y - c.y) / HalfHeight * (Screen.height / 2f),
                position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) / (Screen.width / 2f) * HalfWidth,
                c.y + (position.y - Screen.height / 2f) / (Screen.height / 2f) * HalfHeight,
                c.z + position.z);
        }
    }

    /// <summary>What draws an object: switched on and off, sorted, with a material of its own.</summary>
    public abstract class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>This renderer's own material, made blank on first use.</summary>
        public Material material
        {
            get => mat ??= new Material { name = "Default-Material (Instance)" };
            set => mat = value;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.Concrete[typeof(Renderer)] = typeof(SpriteRenderer);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        string txt = "";
        public string text { get => txt; set => txt = value ?? ""; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>A sprite asset; scenes and art are not here, so sprites are blank placeholders with a name.</summary>
    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public class Material : Object
    {
        internal Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
        public Color color { get; set; } = Color.white;
    }

    public abstract class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A texture with pixels in memory (bottom-left origin); Apply has nothing to upload.</summary>
    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        public Texture2D(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative");
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        public void Apply() { }
    }
}
