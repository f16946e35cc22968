// A stand-in of the Unity engine: GameObject, Transform and RectTransform, with Unity's rules for
// when Awake runs and when coroutines stop.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every live object, in the order it was made: the frame loop's and the search's order.
        /// </summary>
        internal static readonly List<GameObject> all = new List<GameObject>();

        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            all.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IReadOnlyList<Component> Components => components;

        /// <summary>
        /// Activating wakes every component below that has not had its Awake; deactivating stops
        /// the coroutines of every behaviour below.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (value) AwakeTree();
            else FrameLoop.StopOrphanedRoutines();
        }

        /// <summary>
        /// Awake runs at once on an object active in the hierarchy, else when it is first active.
        /// A RectTransform takes the place of the Transform, as it does in Unity.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
            {
                if (transform is T existing) return existing;
                var replacement = new T();
                transform.MoveTo((Transform)(Component)replacement);
                components.Remove(transform);
                Attach((Transform)(Component)replacement);
                return replacement;
            }

            var component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) component.AwakeOnce();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed) return found;
            }
            return default;
        }

        private void Attach(Transform t)
        {
            t.gameObject = this;
            components.Insert(0, t);
            transform = t;
        }

        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray()) c.AwakeOnce();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.AwakeTree();
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            transform.parent?.children.Remove(transform);
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.Euler(0f, 0f, 0f);

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// There are no world coordinates here, so worldPositionStays changes nothing.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (gameObject.activeInHierarchy) gameObject.AwakeTree();
            else FrameLoop.StopOrphanedRoutines();
        }

        internal void MoveTo(Transform replacement)
        {
            replacement.parent = parent;
            if (parent != null) parent.children[parent.children.IndexOf(this)] = replacement;
            replacement.children.AddRange(children);
            foreach (Transform child in children) child.parent = replacement;
            replacement.localPosition = localPosition;
            replacement.localRotation = localRotation;
        }
    }

    /// <summary>
    /// Anchors are kept as given; anchoredPosition is the local position's x and y, as it is for
    /// an element whose anchors and pivot sit at the centre.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }

        public Vector2 anchorMax { get; set; }

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
