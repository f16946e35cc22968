// A stand-in of the Unity engine: the uGUI components and events that the game calls. Nothing is
// drawn; the components keep their state, and a control fires its event when its value changes.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : Selectable
    {
        private float current;

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        /// <summary>
        /// Clamped to the slider's range; a change fires onValueChanged.
        /// </summary>
        public float value
        {
            get => current;
            set
            {
                // Clamps only; Unity's Slider also rounds to whole numbers when its wholeNumbers
                // flag is set, and this stub has no such flag.
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == current) return;
                current = clamped;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class Toggle : Selectable
    {
        private bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        /// <summary>
        /// A change fires onValueChanged.
        /// </summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// Only a stored value here; Unity's ScrollRect computes it from content and viewport
        /// bounds and moves the content when set.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
