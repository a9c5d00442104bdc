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
        public bool IsDestroyed() { return !this; }
    }
    public class BaseEventData
    {
        public BaseEventData(EventSystem es) { }
        public GameObject selectedObject { get; set; }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position, delta, pressPosition;
        public InputButton button;
        public int clickCount = 1, pointerId;
        public float clickTime;
        public GameObject pointerPress, pointerDrag, pointerEnter, rawPointerPress;
        public bool dragging, eligibleForClick = true;
        public GameObject lastPress { get; set; }
    }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData e); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }

    public class EventSystem : UIBehaviour
    {
        static EventSystem cur;
        public static EventSystem current { get { if (!cur) cur = new GameObject("EventSystem").AddComponent<EventSystem>(); return cur; } set { cur = value; } }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject;
        public void SetSelectedGameObject(GameObject go) { currentSelectedGameObject = go; }
        public void SetSelectedGameObject(GameObject go, BaseEventData e) { currentSelectedGameObject = go; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int id) { return false; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop((PointerEventData)e);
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
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public struct UIVertex
    {
        public Vector3 position, normal;
        public Color32 color;
        public Vector2 uv0, uv1;
        public Vector4 tangent;
        public static UIVertex simpleVert { get { return new UIVertex { color = Color.white }; } }
    }
}

namespace UnityEngine.UI
{

    public abstract class Graphic : UIBehaviour
    {
        public Color m_Color = Color.white;
        public Material m_Material;
        public bool raycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) { color = target; }
        public virtual void Rebuild(CanvasUpdate update) { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }
    public class CanvasRenderer : Component
    {
        float alpha = 1;
        public float GetAlpha() { return alpha; }
        public void SetAlpha(float a) { alpha = a; }
        public void SetColor(Color c) { }
        public void Clear() { }
    }
    public class VertexHelper : IDisposable
    {
        public int currentVertCount { get; private set; }
        public void Clear() { currentVertCount = 0; }
        public void AddVert(Vector3 p, Color32 c, Vector2 uv) { currentVertCount++; }
        public void AddTriangle(int a, int b, int c) { }
        public void Dispose() { }
    }
    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Text : MaskableGraphic
    {
        public string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true, resizeTextForBestFit, alignByGeometry;
        public float lineSpacing = 1;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public int resizeTextMinSize = 10, resizeTextMaxSize = 40;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public float preferredWidth { get { return text.Split('\n').Max(l => l.Length) * fontSize * 0.6f; } }
        public float preferredHeight { get { return text.Split('\n').Length * fontSize * lineSpacing; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite m_Sprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1;
        public bool fillClockwise = true, preserveAspect, fillCenter = true;
        public int fillOrigin;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public override Texture mainTexture { get { return sprite == null ? null : sprite.texture; } }
        public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture m_Texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public override Texture mainTexture { get { return m_Texture; } }
        public override void SetNativeSize() { if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f }; } }
    }
    [Serializable]
    public class SpriteState { public Sprite highlightedSprite, pressedSprite, disabledSprite; }
    [Serializable]
    public struct Navigation { public enum Mode { None, Horizontal, Vertical, Automatic = 3, Explicit = 4 } public Mode mode; }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool m_Interactable = true;
        public Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public SpriteState spriteState = new SpriteState();
        public Navigation navigation;
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
            return true;
        }
        public virtual void OnPointerDown(PointerEventData e) { }
        public virtual void OnPointerUp(PointerEventData e) { }
        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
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
        public Graphic graphic;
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
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal IEnumerable<Toggle> toggles { get { return FindObjectsOfType<Toggle>().Where(t => t.group == this); } }
        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
        public bool AnyTogglesOn() { return ActiveToggles().Any(); }
        public void SetAllTogglesOff() { foreach (var t in toggles) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent m_OnValueChanged = new SliderEvent();
        public float m_MinValue, m_MaxValue = 1, m_Value;
        public bool m_WholeNumbers;
        public Direction direction;
        public RectTransform fillRect, handleRect;
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public float normalizedValue { get { return m_MaxValue == m_MinValue ? 0 : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue); } set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); } }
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

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float m_Value, size = 0.2f;
        public float value { get { return m_Value; } set { var v = Mathf.Clamp01(value); if (v != m_Value) { m_Value = v; onValueChanged.Invoke(v); } } }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum InputType { Standard, AutoCorrect, Password }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent m_OnEndEdit = new SubmitEvent();
        public OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public Text m_TextComponent;
        public Graphic m_Placeholder;
        public string m_Text = "";
        public int characterLimit;
        public ContentType contentType;
        public LineType lineType;
        public InputType inputType;
        public TouchScreenKeyboardType keyboardType;
        public bool readOnly, shouldHideMobileInput;
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnChangeEvent onValueChange { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public bool isFocused { get; private set; }
        public string text
        {
            get { return m_Text; }
            set
            {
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
        public void DeactivateInputField() { isFocused = false; }
        public virtual void OnPointerClick(PointerEventData e) { ActivateInputField(); }
        public void ForceLabelUpdate() { Show(); }
        public void MoveTextEnd(bool shift) { }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f, decelerationRate = 0.135f, scrollSensitivity = 1;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity;
        public Vector2 m_Normalized = new Vector2(0, 1);
        public Vector2 normalizedPosition { get { return m_Normalized; } set { if (m_Normalized != value) { m_Normalized = value; m_OnValueChanged.Invoke(value); } } }
        public float horizontalNormalizedPosition { get { return m_Normalized.x; } set { normalizedPosition = new Vector2(value, m_Normalized.y); } }
        public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
    public interface ILayoutElement { }
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset m_Padding = new RectOffset();
        public TextAnchor childAlignment;
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public bool ignoreLayout;
        public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
    }
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;
    }
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode;
        public float aspectRatio = 1;
    }
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform t) { }
        public static void MarkLayoutForRebuild(RectTransform t) { }
    }
    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : UIBehaviour { }
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public ScreenMatchMode screenMatchMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }
    public class GraphicRaycaster : UIBehaviour { }
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
    }
    public abstract class BaseVertexEffect : UIBehaviour
    {
        public abstract void ModifyVertices(List<UIVertex> verts);
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
    }
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);
        public bool useGraphicAlpha = true;
        public override void ModifyMesh(VertexHelper vh) { }
    }
    public class Outline : Shadow { }
}
