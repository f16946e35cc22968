// A stand-in of the Unity engine: canvases, sprites and textures. There is no renderer, so these
// only keep their state.
namespace UnityEngine
{
    public sealed class Canvas : Component
    {
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class Texture2D : Object
    {
        private readonly Color[] pixels;
        private readonly int width;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}
