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
		public virtual Texture mainTexture => null;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
		/// <summary>
		/// Fixed at -1 here; in Unity this is the renderer's depth within the canvas, and it is -1
		/// only while the graphic is not drawn.
		/// </summary>
		public int depth => -1;
		public virtual void SetNativeSize() { }
		/// <summary>
		/// Sets the renderer's alpha at once and ignores duration and ignoreTimeScale, while Unity
		/// fades to the alpha over the duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
	}
	public abstract partial class MaskableGraphic : Graphic
	{
	}

	public partial class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public UnityEngine.FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public float lineSpacing { get; set; } = 1f;
		/// <summary>
		/// Estimated as half the font size per character, with one font size per line for the
		/// height; Unity's Text measures the generated glyphs.
		/// </summary>
		public float preferredWidth => text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize * (1 + text.Count(c => c == '\n'));
	}

	public partial class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		float m_FillAmount = 1f;
		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public override Texture mainTexture => sprite?.texture;
		public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
	}

	public partial class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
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
		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}

	public partial class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		static readonly List<Selectable> s_All = new List<Selectable>();
		bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public Graphic targetGraphic { get; set; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public Transition transition { get; set; } = Transition.ColorTint;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		public Animator animator => GetComponent<Animator>();
		public bool IsInteractable() => m_Interactable && (GetComponentsInParent<CanvasGroup>().All(g => g.interactable || g.ignoreParentGroups));
		bool m_Pressed;
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		public virtual void OnPointerDown(PointerEventData eventData) => m_Pressed = true;
		public virtual void OnPointerUp(PointerEventData eventData) => m_Pressed = false;
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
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
	}

	public partial class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public partial class ToggleEvent : UnityEvent<bool> { }
		[NonSerialized] ToggleEvent m_OnValueChanged = new ToggleEvent();
		public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public Graphic graphic { get; set; }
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
		public Direction direction { get; set; }
		float m_Min, m_Max = 1f, m_Value;
		public bool wholeNumbers { get; set; }
		public float value { get => m_Value; set => Set(value, true); }
		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_Min, m_Max), Mathf.Max(m_Min, m_Max));
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			if (notify) m_OnValueChanged.Invoke(v);
		}
	}

	public partial class ScrollRect : UIBehaviour
	{
		[Serializable] public partial class ScrollRectEvent : UnityEvent<Vector2> { }
		[NonSerialized] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		Vector2 m_Pos = new Vector2(0, 1);
		/// <summary>
		/// Stores the position and raises the event on change without moving content; in Unity the
		/// position is derived from the content and viewport bounds, and setting it moves the
		/// content.
		/// </summary>
		public Vector2 normalizedPosition { get => m_Pos; set { if (m_Pos == value) return; m_Pos = value; m_OnValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get => m_Pos.x; set => normalizedPosition = new Vector2(value, m_Pos.y); }
		public float verticalNormalizedPosition { get => m_Pos.y; set => normalizedPosition = new Vector2(m_Pos.x, value); }
	}

	public partial class Mask : UIBehaviour { public Graphic graphic => GetComponent<Graphic>(); }
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public partial class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public int fontSize { get; set; } = 16;
		public Material material { get; set; }
	}

	public sealed partial class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int targetDisplay { get; set; }
		/// <summary>
		/// Always the whole screen here, whereas Unity reports the canvas's own pixel rectangle.
		/// </summary>
		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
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
		public void SetColor(Color color) => m_Color = color;
		public Color GetColor() => m_Color;
		public void Clear() { }
	}

	public static partial class RectTransformUtility
	{
		/// <summary>Screen point to a local point of the rect: an overlay canvas maps screen pixels straight to the rect's plane.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// Ignores cam and always returns true, treating the screen point as lying on the
			// rect's plane; Unity casts a ray through the camera and returns false when it misses
			// that plane.
			var p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
			localPoint = new Vector2(p.x, p.y);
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
