// A stand-in of the Unity engine: the base object, components and MonoBehaviour, kept alive and
// driven by FrameLoop instead of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = "";

        internal bool destroyed;

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Takes a GameObject and its children out of the frame loop and out of the object search
        /// at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            obj.destroyed = true;
            FrameLoop.StopOrphanedRoutines();
        }

        /// <summary>
        /// There is only one scene here, so nothing is ever unloaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.all)
            {
                if (!go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal bool awoken;
        internal bool started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Calls the component's own Awake, Start or Update, whatever its access, as Unity does.
        /// </summary>
        internal void SendMessage(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                messages[key] = method;
            }
            method?.Invoke(this, null);
        }

        internal void AwakeOnce()
        {
            if (awoken || destroyed) return;
            awoken = true;
            SendMessage("Awake");
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly int startFrame;
        private readonly IEnumerator routine;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            startFrame = FrameLoop.frameCount;
        }

        /// <summary>
        /// Runs the routine to its next yield; whatever it yields waits one frame.
        /// </summary>
        internal void Step()
        {
            if (!done && !routine.MoveNext()) done = true;
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its first yield at once; FrameLoop resumes it once a frame. As in
        /// Unity, an inactive object cannot start one.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{gameObject.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            FrameLoop.routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }
}
