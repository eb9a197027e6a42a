// Stand-in for Unity's events, pointer input, UI, TextMeshPro and DOTween: values are kept, nothing is drawn;
// a Text's or TextMeshPro's text and an Image's sprite print one line when they change (that is the screen).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Listeners can only be added here; Unity's UnityEvent also has RemoveListener and
        /// RemoveAllListeners.
        /// </summary>
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray()) listener();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray()) listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerMoveHandler : IEventSystemHandler
    {
        void OnPointerMove(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                m_Text = value;
                Debug.Log($"[{name}] {value}");
            }
        }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => Show(ref m_Sprite, value);
        }

        public Sprite overrideSprite
        {
            get => m_OverrideSprite ?? m_Sprite;
            set => Show(ref m_OverrideSprite, value);
        }

        public float fillAmount { get; set; }

        public Vector4 raycastPadding { get; set; }

        private void Show(ref Sprite field, Sprite value)
        {
            if (field == value) return;
            field = value;
            Debug.Log($"[{name}] sprite {value?.name}");
        }
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : MonoBehaviour
    {
        public float value { get; set; }
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public float horizontalNormalizedPosition { get; set; }
    }

    public class LayoutElement : MonoBehaviour
    {
        public float flexibleWidth { get; set; }
        public float flexibleHeight { get; set; }
    }

    public class InputField : MonoBehaviour
    {
        public enum ContentType
        {
            Standard,
            EmailAddress,
            Password
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private Text m_TextComponent;

        public ContentType contentType { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();

        public Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Typing: each character passes onValidateInput first; '\0' drops it.</summary>
        public void Append(string input)
        {
            foreach (var c in input)
            {
                var accepted = onValidateInput?.Invoke(text, text.Length, c) ?? c;
                if (accepted != '\0') text += accepted;
            }
        }

        /// <summary>
        /// onEndEdit is raised here even when the field is not being edited, unlike Unity, which
        /// does nothing for a field that is not active.
        /// </summary>
        public void DeactivateInputField() => onEndEdit.Invoke(text);
    }
}

namespace TMPro
{
    /// <summary>
    /// TextMeshProUGUI derives from UnityEngine.UI.Text here, so a search for Text components finds
    /// it and its text changes print a line; in TextMeshPro it derives from TMP_Text and is not a
    /// Text.
    /// </summary>
    public class TextMeshProUGUI : UnityEngine.UI.Text
    {
    }

    public class TMP_Dropdown : UnityEngine.MonoBehaviour
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text) => this.text = text;
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [UnityEngine.SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [UnityEngine.SerializeField] private int m_Value;

        public List<OptionData> options => m_Options;
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        /// <summary>Kept within the options, as TextMeshPro does; a new value raises onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                value = Math.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutBack
    }

    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;
        /// <summary>
        /// A new tween's Ease is Linear here, unlike DOTween, whose default ease is OutQuad.
        /// </summary>
        internal Ease Ease;
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.Ease = ease;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves the scale to endValue over duration seconds of game time, then runs onComplete.</summary>
        public static Tweener DOScale(this UnityEngine.Transform target, UnityEngine.Vector3 endValue, float duration)
        {
            var tween = new Tweener();
            var from = target.localScale;
            var to = endValue;
            var elapsed = 0f;
            UnityEngine.Player.EveryFrame(() =>
            {
                if (target == null) return true;
                elapsed += UnityEngine.Time.deltaTime;
                var t = Math.Min(1f, duration > 0 ? elapsed / duration : 1f);
                var eased = tween.Ease == Ease.OutBack ? 1 + 2.70158f * MathF.Pow(t - 1, 3) + 1.70158f * MathF.Pow(t - 1, 2) : t;
                target.localScale = from + (to - from) * eased;
                if (t < 1f) return false;
                tween.onComplete?.Invoke();
                return true;
            });
            return tween;
        }
    }
}
