// Stand-in of Unity's UI package (UnityEngine.UI): graphics and controls hold the state that code sets and reads; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract partial class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public virtual Material materialForRendering => material;
		public virtual Texture mainTexture => null;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
		public int depth => -1;
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetLayoutDirty() { }
		public virtual void SetNativeSize() { }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
		protected virtual void OnPopulateMesh(VertexHelper vh) { }
	}
	public abstract partial class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
		public bool isMaskingGraphic { get; set; }
	}

	public partial class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public UnityEngine.FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public float lineSpacing { get; set; } = 1f;
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
		public bool alignByGeometry { get; set; }
		public float preferredWidth => text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize * (1 + text.Count(c => c == '\n'));
	}

	public partial class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public enum OriginHorizontal { Left, Right }
		public enum OriginVertical { Bottom, Top }
		public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
		public enum Origin180 { Bottom, Left, Top, Right }
		public enum Origin360 { Bottom, Right, Top, Left }
		float m_FillAmount = 1f;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get => m_Override ?? sprite; set => m_Override = value; }
		Sprite m_Override;
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }
		public bool fillCenter { get; set; } = true;
		public bool preserveAspect { get; set; }
		public bool useSpriteMesh { get; set; }
		public float alphaHitTestMinimumThreshold { get; set; }
		public float pixelsPerUnitMultiplier { get; set; } = 1f;
		public override Texture mainTexture => sprite?.texture;
		public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
	}

	public partial class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
		public override Texture mainTexture => texture;
	}

	[Serializable]
	public partial struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color selectedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }
		public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, selectedColor = Color.white, disabledColor = Color.white, colorMultiplier = 1, fadeDuration = 0.1f };
	}
	[Serializable]
	public partial struct Navigation
	{
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }
		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}
	[Serializable]
	public partial struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
		public Sprite selectedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	public partial class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		static readonly List<Selectable> s_All = new List<Selectable>();
		public static Selectable[] allSelectablesArray => s_All.ToArray();
		public static int allSelectableCount => s_All.Count;
		bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public Graphic targetGraphic { get; set; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public Transition transition { get; set; } = Transition.ColorTint;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public SpriteState spriteState { get; set; }
		public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		public Animator animator => GetComponent<Animator>();
		public bool IsInteractable() => m_Interactable && (GetComponentsInParent<CanvasGroup>().All(g => g.interactable || g.ignoreParentGroups));
		protected bool IsPressed() => m_Pressed;
		bool m_Pressed;
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		public virtual void OnPointerDown(PointerEventData eventData) => m_Pressed = true;
		public virtual void OnPointerUp(PointerEventData eventData) => m_Pressed = false;
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
		public Selectable FindSelectableOnUp() => navigation.selectOnUp;
		public Selectable FindSelectableOnDown() => navigation.selectOnDown;
		public Selectable FindSelectableOnLeft() => navigation.selectOnLeft;
		public Selectable FindSelectableOnRight() => navigation.selectOnRight;
		protected override void OnEnable() { base.OnEnable(); if (!s_All.Contains(this)) s_All.Add(this); }
		protected override void OnDisable() { s_All.Remove(this); m_Pressed = false; base.OnDisable(); }
	}

	public partial class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public partial class ButtonClickedEvent : UnityEvent { }
		[NonSerialized] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
		void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
		public virtual void OnPointerClick(PointerEventData eventData) => Press();
		public virtual void OnSubmit(BaseEventData eventData) => Press();
	}

	public partial class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		internal void Register(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
		internal void Unregister(Toggle t) => m_Toggles.Remove(t);
		internal void NotifyToggleOn(Toggle t, bool sendCallback = true) { foreach (var o in m_Toggles.ToArray()) if (o != t) { if (sendCallback) o.isOn = false; else o.SetIsOnWithoutNotify(false); } }
		public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
		public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);
		public void SetAllTogglesOff(bool sendCallback = true) { foreach (var t in m_Toggles.ToArray()) if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
	}

	public partial class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition { None, Fade }
		[Serializable] public partial class ToggleEvent : UnityEvent<bool> { }
		[NonSerialized] ToggleEvent m_OnValueChanged = new ToggleEvent();
		public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public Graphic graphic { get; set; }
		public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;
		ToggleGroup m_Group;
		public ToggleGroup group { get => m_Group; set { m_Group?.Unregister(this); m_Group = value; m_Group?.Register(this); if (m_IsOn) m_Group?.NotifyToggleOn(this); } }
		bool m_IsOn;
		public bool isOn { get => m_IsOn; set => Set(value, true); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);
		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (value) m_Group?.NotifyToggleOn(this, notify);
			if (graphic != null) graphic.canvasRenderer.SetAlpha(value ? 1f : 0f);
			if (notify) m_OnValueChanged.Invoke(value);
		}
		void Flip() { if (IsActive() && IsInteractable() && !(m_IsOn && m_Group != null && !m_Group.allowSwitchOff)) isOn = !isOn; }
		public virtual void OnPointerClick(PointerEventData eventData) => Flip();
		public virtual void OnSubmit(BaseEventData eventData) => Flip();
	}

	public partial class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public partial class SliderEvent : UnityEvent<float> { }
		[NonSerialized] SliderEvent m_OnValueChanged = new SliderEvent();
		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public RectTransform fillRect { get; set; }
		public RectTransform handleRect { get; set; }
		public Direction direction { get; set; }
		float m_Min, m_Max = 1f, m_Value;
		public float minValue { get => m_Min; set { m_Min = value; Set(m_Value, true); } }
		public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value, true); } }
		public bool wholeNumbers { get; set; }
		public float value { get => m_Value; set => Set(value, true); }
		public float normalizedValue { get => Mathf.Approximately(m_Min, m_Max) ? 0 : (m_Value - m_Min) / (m_Max - m_Min); set => this.value = Mathf.Lerp(m_Min, m_Max, value); }
		public void SetValueWithoutNotify(float input) => Set(input, false);
		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_Min, m_Max), Mathf.Max(m_Min, m_Max));
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			if (notify) m_OnValueChanged.Invoke(v);
		}
	}

	public partial class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public partial class ScrollEvent : UnityEvent<float> { }
		[NonSerialized] ScrollEvent m_OnValueChanged = new ScrollEvent();
		public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		float m_Value;
		public float value { get => m_Value; set { var v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; m_OnValueChanged.Invoke(v); } }
		public float size { get; set; } = 0.2f;
		public int numberOfSteps { get; set; }
		public Direction direction { get; set; }
		public RectTransform handleRect { get; set; }
		public void SetValueWithoutNotify(float input) => m_Value = Mathf.Clamp01(input);
	}

	public partial class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
		[Serializable] public partial class ScrollRectEvent : UnityEvent<Vector2> { }
		[NonSerialized] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float elasticity { get; set; } = 0.1f;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public float scrollSensitivity { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		Vector2 m_Pos = new Vector2(0, 1);
		public Vector2 normalizedPosition { get => m_Pos; set { if (m_Pos == value) return; m_Pos = value; m_OnValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get => m_Pos.x; set => normalizedPosition = new Vector2(value, m_Pos.y); }
		public float verticalNormalizedPosition { get => m_Pos.y; set => normalizedPosition = new Vector2(m_Pos.x, value); }
		public void StopMovement() => velocity = Vector2.zero;
	}

	public partial class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; public Graphic graphic => GetComponent<Graphic>(); }
	public partial class RectMask2D : UIBehaviour { public Vector4 padding { get; set; } }

	[Serializable] public partial class RectOffset
	{
		public int left { get; set; } public int right { get; set; } public int top { get; set; } public int bottom { get; set; }
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal => left + right;
		public int vertical => top + bottom;
	}
	public abstract partial class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor childAlignment { get; set; }
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}
	public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
		public bool childControlWidth { get; set; } = true;
		public bool childControlHeight { get; set; } = true;
		public bool childScaleWidth { get; set; }
		public bool childScaleHeight { get; set; }
		public bool reverseArrangement { get; set; }
	}
	public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public partial class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
		public enum Axis { Horizontal, Vertical }
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
		public Corner startCorner { get; set; }
		public Axis startAxis { get; set; }
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;
	}
	public partial class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }
		public float minWidth { get; set; } = -1; public float minHeight { get; set; } = -1;
		public float preferredWidth { get; set; } = -1; public float preferredHeight { get; set; } = -1;
		public float flexibleWidth { get; set; } = -1; public float flexibleHeight { get; set; } = -1;
		public int layoutPriority { get; set; } = 1;
	}
	public partial class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit { get; set; }
		public FitMode verticalFit { get; set; }
		public void SetLayoutHorizontal() { }
		public void SetLayoutVertical() { }
	}
	public partial class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
		public AspectMode aspectMode { get; set; }
		public float aspectRatio { get; set; } = 1f;
	}
	public static partial class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
	public partial class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		public ScaleMode uiScaleMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		public ScreenMatchMode screenMatchMode { get; set; }
		public float matchWidthOrHeight { get; set; }
		public float scaleFactor { get; set; } = 1f;
	}
	public partial class GraphicRaycaster : BaseRaycaster
	{
		public bool ignoreReversedGraphics { get; set; } = true;
	}

	public partial class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();
		public int currentVertCount => m_Verts.Count;
		public int currentIndexCount => m_Indices.Count;
		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_Verts[i];
		public void SetUIVertex(UIVertex vertex, int i) => m_Verts[i] = vertex;
		public void AddVert(UIVertex v) => m_Verts.Add(v);
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
		public void AddTriangle(int a, int b, int c) { m_Indices.Add(a); m_Indices.Add(b); m_Indices.Add(c); }
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(m_Verts); }
		public void AddUIVertexTriangleStream(List<UIVertex> verts) { foreach (var v in verts) { m_Indices.Add(m_Verts.Count); m_Verts.Add(v); } }
		public void Dispose() => Clear();
	}
	public abstract partial class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic => GetComponent<Graphic>();
		public abstract void ModifyMesh(VertexHelper vh);
	}
	public partial class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
		public bool useGraphicAlpha { get; set; } = true;
		public override void ModifyMesh(VertexHelper vh) { }
	}
	public partial class Outline : Shadow { }
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public partial struct UIVertex
	{
		public Vector3 position; public Vector3 normal; public Vector4 tangent; public Color32 color;
		public Vector4 uv0, uv1, uv2, uv3;
		public static UIVertex simpleVert => new UIVertex { color = new Color32(255, 255, 255, 255), normal = new Vector3(0, 0, -1), tangent = new Vector4(1, 0, 0, -1) };
	}

	public partial class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public int fontSize { get; set; } = 16;
		public Material material { get; set; }
		public string[] fontNames { get; set; } = new string[0];
		public bool dynamic => true;
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
		public static string[] GetOSInstalledFontNames() => new string[0];
	}

	public sealed partial class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public bool pixelPerfect { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;
		public int targetDisplay { get; set; }
		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
		public Canvas rootCanvas { get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
		public static void ForceUpdateCanvases() { }
	}

	public sealed partial class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed partial class CanvasRenderer : Component
	{
		float m_Alpha = 1f;
		Color m_Color = Color.white;
		public void SetAlpha(float alpha) => m_Alpha = alpha;
		public float GetAlpha() => m_Alpha;
		public void SetColor(Color color) => m_Color = color;
		public Color GetColor() => m_Color;
		public bool cull { get; set; }
		public int materialCount { get; set; }
		public void Clear() { }
	}

	public static partial class RectTransformUtility
	{
		/// <summary>Screen point to a local point of the rect: an overlay canvas maps screen pixels straight to the rect's plane.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			var p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
			localPoint = new Vector2(p.x, p.y);
			return true;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var lp);
			return rect.rect.Contains(lp);
		}
	}
}
