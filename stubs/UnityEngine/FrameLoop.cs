// A stand-in of the Unity engine: the player loop that the start drives frame by frame, with the
// Time and Input it feeds.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Not a Unity API: the start calls this in place of the Unity player.
    /// </summary>
    public static class FrameLoop
    {
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static int frameCount;

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// One frame: Start for every component first active this frame, then every Update, then
        /// the coroutines started before this frame, each to its next yield.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();

            var live = new List<Component>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (go.activeInHierarchy) live.AddRange(go.Components);
            }
            foreach (Component c in live)
            {
                if (!c.started && c.awoken && IsRunning(c))
                {
                    c.started = true;
                    c.SendMessage("Start");
                }
            }
            foreach (Component c in live)
            {
                if (c.started && IsRunning(c)) c.SendMessage("Update");
            }
            foreach (Coroutine routine in routines.ToArray())
            {
                if (routine.startFrame < frameCount) routine.Step();
            }
            routines.RemoveAll(r => r.done);

            Input.EndFrame();
        }

        /// <summary>
        /// Destroys every object and clears time, input and the quit request, so that a new scene
        /// starts as a fresh run would.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) Object.Destroy(go);
            routines.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.BeginFrame();
            Input.EndFrame();
            QuitRequested = false;
        }

        private static bool IsRunning(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static void StopOrphanedRoutines()
        {
            foreach (Coroutine routine in routines)
            {
                if (!IsRunning(routine.owner)) routine.done = true;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> fedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<int> fedButtons = new HashSet<int>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> buttonsDown = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        /// <summary>
        /// Not a Unity API: the key reads as pressed during the next frame only.
        /// </summary>
        public static void FeedKey(KeyCode key) => fedKeys.Add(key);

        /// <summary>
        /// Not a Unity API: the button reads as pressed during the next frame only.
        /// </summary>
        public static void FeedMouseButton(int button) => fedButtons.Add(button);

        internal static void BeginFrame()
        {
            keysDown.UnionWith(fedKeys);
            buttonsDown.UnionWith(fedButtons);
            fedKeys.Clear();
            fedButtons.Clear();
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown.Clear();
        }
    }
}
