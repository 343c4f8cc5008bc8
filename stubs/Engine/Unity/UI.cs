// Stands in for UnityEngine.UI: Graphic, Text, Image, RawImage, Selectable, Button, InputField, Toggle,
// ToggleGroup, ScrollRect, Dropdown, LayoutRebuilder. Value setters fire onValueChanged on change, as Unity does.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour { }

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        // Only the look changes in Unity; nothing reads it back.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public void SetNativeSize()
        {
            if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Does nothing in this stub, whereas Unity's Select makes this object the EventSystem's
        /// current selection.
        /// </summary>
        public void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Password }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string value = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public ContentType contentType { get; set; }
        public string text
        {
            get => value;
            set
            {
                if (this.value == (value ?? "")) return;
                this.value = value ?? "";
                onValueChanged.Invoke(this.value);
            }
        }
        /// <summary>
        /// Empty here, whereas Unity rebuilds the visible label from the current text at once.
        /// </summary>
        public void ForceLabelUpdate() { }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                value?.toggles.Add(this);
            }
        }

        // As Unity's Toggle.Set: in an active group a toggle turned on turns the others off, and the
        // last one on stays on (no switching off).
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (toggleGroup != null && toggleGroup.isActiveAndEnabled && isActiveAndEnabled
                    && (on || !toggleGroup.toggles.Exists(t => t.on)))
                {
                    on = true;
                    foreach (Toggle other in toggleGroup.toggles.ToArray()) if (other != this) other.isOn = false;
                }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 position = new Vector2(0, 1);
        public RectTransform content;
        public bool inertia { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// <summary>
        /// The position is only stored in this stub and no content is ever moved, whereas Unity
        /// reads it from where the content sits in the viewport and moves the content when it is
        /// set.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get => position;
            set
            {
                if (position.x == value.x && position.y == value.y) return;
                position = value;
                onValueChanged.Invoke(value);
            }
        }
        public float horizontalNormalizedPosition
        {
            get => position.x;
            set => normalizedPosition = new Vector2(value, position.y);
        }
        public float verticalNormalizedPosition
        {
            get => position.y;
            set => normalizedPosition = new Vector2(position.x, value);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        int selected;
        public Text captionText;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => selected;
            set
            {
                value = System.Math.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
                if (selected == value) return;
                selected = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }
        void RefreshShownValue()
        {
            if (captionText != null) captionText.text = selected < options.Count ? options[selected].text : "";
        }
        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
            RefreshShownValue();
        }
        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData(t));
            RefreshShownValue();
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty in this stub, whereas Unity recalculates the layout of layoutRoot and its children
        /// immediately.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
