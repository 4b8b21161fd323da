// Stand-in for the Unity engine (not Unity): cameras, materials, renderers, sprites and sound. Nothing is drawn or
// played; the player prints what the screen would show from these.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox,
        SolidColor
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class Material : Object
    {
        public Color color { get; set; }

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color")
            {
                color = value;
            }
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
        public bool enabled { get; set; } = true;

        internal override Component CopyTo(GameObject owner)
        {
            Renderer copy = (Renderer)base.CopyTo(owner);
            copy.material = new Material(material);
            return copy;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
    }

    public class Sprite : Object
    {
    }

    public static class StaticBatchingUtility
    {
        // A renderer's optimisation: nothing to do here.
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    // A speaker's stand-in: says on standard output what it plays.
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            System.Console.WriteLine($"sound: {gameObject.name}");
            isPlaying = true;
        }
    }
}
