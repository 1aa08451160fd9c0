// Stand-in for UnityEngine.UI.Selectable and its controls Button, Toggle, Slider, Scrollbar,
// InputField and Dropdown (Unity UI): they hold their values and fire onValueChanged when a value
// changes; a left click delivered to an active, interactable Button invokes onClick, on a Toggle
// it flips isOn. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }

        /// <summary>
        /// Here only the interactable flag is checked, unlike Unity, where every enclosing
        /// CanvasGroup must also allow interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;

        protected bool Clicked(PointerEventData eventData) =>
            eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Clicked(eventData)) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        private bool _isOn;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Clicked(eventData)) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        private float _value;

        /// <summary>
        /// Setting minValue or maxValue here leaves value unchanged, unlike Unity, which clamps
        /// value into the new range and fires onValueChanged if that moves it.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        // Kept within minValue..maxValue.
        public float value
        {
            get => _value;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        private float _size;

        public float size
        {
            get => _size;
            set => _size = Mathf.Clamp01(value);
        }
    }

    public class InputField : Selectable
    {
        private string _text = "";

        public Graphic placeholder { get; set; }
        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();

        public string text
        {
            get => _text;
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) => this.text = text;
            public string text { get; set; }
        }

        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public Text captionText { get; set; }
        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        // As in Unity, a value is kept within the options and is not set while there are none.
        public int value
        {
            get => _value;
            set
            {
                if (value == _value || options.Count == 0) return;
                _value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = options.Count > 0 ? options[Mathf.Clamp(_value, 0, options.Count - 1)].text ?? "" : "";
        }

        // The option list is never shown, so there is nothing to close.
        public void Hide() { }
    }
}
