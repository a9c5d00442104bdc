// Part of the Unity engine stand-in: the UI components (UnityEngine.UI) and pointer events (UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
    public class BaseEventData
    {
        public BaseEventData(EventSystem es) { }
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position;
        public GameObject pointerPress, rawPointerPress;
    }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IDropHandler : IEventSystemHandler { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem cur;
        /// <summary>
        /// Creates an EventSystem object on first use when none is set; in Unity, current stays
        /// null until an EventSystem exists.
        /// </summary>
        public static EventSystem current { get { if (!cur) cur = new GameObject("EventSystem").AddComponent<EventSystem>(); return cur; } set { cur = value; } }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject go) { currentSelectedGameObject = go; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static bool Execute<T>(GameObject target, BaseEventData data, EventFunction<T> f) where T : IEventSystemHandler
        {
            var hs = target.GetComponents<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
            foreach (var h in hs) f(h, data);
            return hs.Length > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData data, EventFunction<T> f) where T : IEventSystemHandler
        {
            for (var t = root.transform; t != null; t = t.parent) if (Execute(t.gameObject, data, f)) return t.gameObject;
            return null;
        }
    }

    /// <summary>What a tap or click on an object does: press, release and click, with the handlers up the hierarchy, as Unity's event system.</summary>
    public static class Pointer
    {
        public static bool Click(GameObject target)
        {
            var es = EventSystem.current;
            var e = new PointerEventData(es) { position = Input.mousePosition, pointerPress = target, rawPointerPress = target };
            es.SetSelectedGameObject(target);
            var down = ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerDownHandler);
            var up = ExecuteEvents.ExecuteHierarchy(down ?? target, e, ExecuteEvents.pointerUpHandler);
            var click = ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerClickHandler);
            return (object)down != null || (object)up != null || (object)click != null;
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{

    public abstract class Graphic : UIBehaviour
    {
        public Color m_Color = Color.white;
        public bool raycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }
    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string m_Text = "";
        public int fontSize = 14;
        public TextAnchor alignment;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        /// <summary>
        /// Estimates the width as the longest line's length times fontSize times 0.6. For example,
        /// "abc" at size 14 gives 25.2. Unity measures the font's glyphs instead.
        /// </summary>
        public float preferredWidth { get { return text.Split('\n').Max(l => l.Length) * fontSize * 0.6f; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public override void SetNativeSize() { if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool m_Interactable = true;
        public Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
            return true;
        }
        public virtual void OnPointerDown(PointerEventData e) { }
        public virtual void OnPointerUp(PointerEventData e) { }
        protected virtual void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup m_Group;
        public bool m_IsOn;
        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null) foreach (var t in m_Group.toggles.Where(t => t != this)) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// With no allowSwitchOff setting, clicking an on toggle always turns it off, while Unity
        /// by default keeps one toggle of a group on.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }
    public class ToggleGroup : UIBehaviour
    {
        internal IEnumerable<Toggle> toggles { get { return FindObjectsOfType<Toggle>().Where(t => t.group == this); } }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent m_OnValueChanged = new SliderEvent();
        public float m_MinValue, m_MaxValue = 1, m_Value;
        public bool m_WholeNumbers;
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public virtual float value { get { return m_Value; } set { Set(value); } }
        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent m_OnEndEdit = new SubmitEvent();
        public OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public Text m_TextComponent;
        public string m_Text = "";
        public int characterLimit;
        public ContentType contentType;
        public LineType lineType;
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public bool isFocused { get; private set; }
        public string text
        {
            get { return m_Text; }
            set
            {
                // contentType and lineType are not applied, so every character and newline is
                // kept. Unity filters characters by content type and strips newlines from
                // single-line fields when text is set.
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) { Show(); return; }
                m_Text = v;
                Show();
                m_OnValueChanged.Invoke(v);
            }
        }
        void Show() { if (m_TextComponent != null) m_TextComponent.text = m_Text; }
        /// <summary>What the host does when the player types into the field and leaves it.</summary>
        public void TypeAndSubmit(string value) { isFocused = true; text = value; isFocused = false; m_OnEndEdit.Invoke(m_Text); }
        public void ActivateInputField() { isFocused = true; }
        public virtual void OnPointerClick(PointerEventData e) { ActivateInputField(); }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity;
        public Vector2 m_Normalized = new Vector2(0, 1);
        /// <summary>
        /// Only a stored value: setting it moves no content, and the content never changes it.
        /// Unity derives it from the content and viewport bounds.
        /// </summary>
        public Vector2 normalizedPosition { get { return m_Normalized; } set { if (m_Normalized != value) { m_Normalized = value; m_OnValueChanged.Invoke(value); } } }
        public float horizontalNormalizedPosition { get { return m_Normalized.x; } set { normalizedPosition = new Vector2(value, m_Normalized.y); } }
        public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
    }

    [Serializable]
    public class RectOffset
    {
        public int top;
        public RectOffset() { }
    }
    public interface ILayoutElement { }
    /// <summary>
    /// Layout groups and layout elements here only hold settings and arrange nothing, where Unity
    /// positions and sizes children. RectMask2D likewise clips nothing.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
    }
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public float minWidth = -1, preferredHeight = -1;
    }
    public class RectMask2D : UIBehaviour { }
    public abstract class BaseVertexEffect : UIBehaviour
    {
        public abstract void ModifyVertices(List<UIVertex> verts);
    }
}
