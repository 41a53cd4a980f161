// Stand-in of UnityEngine.EventSystems: event system, pointer data, handler interfaces, EventTrigger and ExecuteEvents (events are sent by code or tests; no pointer is read).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract partial class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public partial class AbstractEventData
	{
		public bool used { get; private set; }
		public virtual void Use() => used = true;
		public virtual void Reset() => used = false;
	}
	public partial class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { currentInputModule = null; this.eventSystem = eventSystem; }
		public EventSystem eventSystem { get; }
		/// <summary>
		/// Always null in this stub; Unity returns the event system's current input module.
		/// </summary>
		public BaseInputModule currentInputModule { get; }
	}
	public partial struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public BaseRaycaster module;
		public float distance, index;
		public int depth, sortingOrder;
		/// <summary>
		/// Needs only a game object here; Unity's also requires module to be non-null.
		/// </summary>
		public bool isValid => gameObject != null;
	}
	public partial class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
	}

	public abstract partial class BaseRaycaster : UIBehaviour
	{
		/// <summary>
		/// Adds no results in this stub; in Unity this method is abstract.
		/// </summary>
		public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
	public abstract partial class BaseInputModule : UIBehaviour { }

	public partial class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		/// <summary>
		/// Here the last system enabled or set is current; Unity returns the first enabled one, and
		/// setting it moves it to the front.
		/// </summary>
		public static EventSystem current { get => s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null; set { if (value == null) return; s_Systems.Remove(value); s_Systems.Add(value); } }
		public GameObject currentSelectedGameObject { get; private set; }
		public bool alreadySelecting { get; private set; }
		public bool isFocused => true;
		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (alreadySelecting || selected == currentSelectedGameObject) return;
			alreadySelecting = true;
			ExecuteEvents.Execute(currentSelectedGameObject, pointer, ExecuteEvents.deselectHandler);
			currentSelectedGameObject = selected;
			ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
			alreadySelecting = false;
		}
		/// <summary>
		/// Always false in this stub; Unity asks the current input module.
		/// </summary>
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
		/// <summary>
		/// Only empties the list here; Unity fills it from every active raycaster and sorts it.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
		protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }
	}

	public static partial class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

		/// <summary>Calls the handler on every active, enabled component of the object that implements it; true when one did.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (var h in target.GetComponents<T>())
			{
				if (h is Behaviour b && !b.isActiveAndEnabled) continue;
				try { functor(h, eventData); } catch (Exception e) { Debug.LogException(e); }
				any = true;
			}
			return any;
		}
	}

	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16 }

	public partial class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
		IBeginDragHandler, IDragHandler, IEndDragHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable] public partial class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable] public partial class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
		/// <summary>
		/// Not serialized here, so entries set in the Inspector are lost, unlike in Unity's
		/// EventTrigger.
		/// </summary>
		[NonSerialized] List<Entry> m_Delegates = new List<Entry>();
		public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }
		/// <summary>
		/// Drop, Scroll, UpdateSelected, Move and InitializePotentialDrag entries never fire here,
		/// because this class lacks the handler interfaces for them that Unity's EventTrigger
		/// implements.
		/// </summary>
		void Fire(EventTriggerType id, BaseEventData data) { foreach (var e in m_Delegates.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(data); }
		public virtual void OnPointerClick(PointerEventData eventData) => Fire(EventTriggerType.PointerClick, eventData);
		public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
		public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
		public virtual void OnPointerEnter(PointerEventData eventData) => Fire(EventTriggerType.PointerEnter, eventData);
		public virtual void OnPointerExit(PointerEventData eventData) => Fire(EventTriggerType.PointerExit, eventData);
		public virtual void OnBeginDrag(PointerEventData eventData) => Fire(EventTriggerType.BeginDrag, eventData);
		public virtual void OnDrag(PointerEventData eventData) => Fire(EventTriggerType.Drag, eventData);
		public virtual void OnEndDrag(PointerEventData eventData) => Fire(EventTriggerType.EndDrag, eventData);
		public virtual void OnSelect(BaseEventData eventData) => Fire(EventTriggerType.Select, eventData);
		public virtual void OnDeselect(BaseEventData eventData) => Fire(EventTriggerType.Deselect, eventData);
		public virtual void OnSubmit(BaseEventData eventData) => Fire(EventTriggerType.Submit, eventData);
		public virtual void OnCancel(BaseEventData eventData) => Fire(EventTriggerType.Cancel, eventData);
	}
}
