// Stand-in for the engine's UI controls and events (UnityEngine.UI, UnityEngine.Events): components holding the state the scripts and the host read and set.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time; a copy made by Instantiate rebinds listeners whose target is in the copied tree.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in calls)
                copy.calls.Add(d.Target is Object o && map.TryGetValue(o, out var m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }

        /// <summary>Sizes the rect to the sprite's rect when the sprite has one.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && sprite.area.width > 0f)
                rectTransform.sizeDelta = new Vector2(sprite.area.width, sprite.area.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>The target graphic: the Image on the same object.</summary>
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;

        /// <summary>A change of value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        float max = 1f, current;

        public float maxValue { get { return max; } set { max = value; this.value = current; } }

        /// <summary>Clamped to 0..maxValue.</summary>
        public float value { get { return current; } set { current = Mathf.Clamp(value, 0f, max); } }
    }

    public class Scrollbar : Selectable
    {
        float current;

        public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable
    {
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public string text = "";
    }
}
