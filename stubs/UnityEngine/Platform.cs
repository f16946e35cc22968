// A stand-in of the Unity engine: logging, the application and screen, Resources, JSON and the
// inspector attributes.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// A folder for the game under .NET's LocalApplicationData (XDG_DATA_HOME on Linux). Not
        /// settable in Unity: the start and tests may point it elsewhere.
        /// </summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Galgame");

        /// <summary>
        /// Ends the start's command loop.
        /// </summary>
        public static void Quit() => FrameLoop.QuitRequested = true;
    }

    public enum FullScreenMode
    {
        Windowed = 3
    }

    /// <summary>
    /// There is no display: the screen only keeps what it is told.
    /// </summary>
    public static class Screen
    {
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            fullScreen = fullscreenMode != FullScreenMode.Windowed;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// Reads the folder Resources beside the running program.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// A TextAsset from path.json or path.txt, a Sprite named after path.png (its pixels are
        /// not read: there is no renderer); otherwise null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (string extension in new[] { ".json", ".txt" })
                {
                    if (File.Exists(file + extension)) return new TextAsset(File.ReadAllText(file + extension)) as T;
                }
            }
            else if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png"))
            {
                return new Sprite { name = Path.GetFileName(path) } as T;
            }
            return null;
        }
    }

    /// <summary>
    /// Hands on to System.Text.Json: public fields included, enums as numbers.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
