// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, EventSystem selection and input module, event data, handlers, ExecuteEvents).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	// The selection: current is the last enabled EventSystem; selecting sends OnDeselect/OnSelect.
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		static EventSystem forced;
		GameObject selected;

		public static EventSystem current
		{
			get
			{
				if (forced != null && forced.isActiveAndEnabled) return forced;
				for (int i = systems.Count - 1; i >= 0; i--) if (systems[i] != null) return systems[i];
				return null;
			}
			set { forced = value; }
		}
		public bool sendNavigationEvents = true;
		public bool alreadySelecting { get; private set; }
		public GameObject currentSelectedGameObject => selected;

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
			alreadySelecting = true;
			if (selected != this.selected)
			{
				if (this.selected != null) ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
				this.selected = selected;
				if (selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
			}
			alreadySelecting = false;
		}

		protected override void OnEnable() { systems.Remove(this); systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); }

		// The standard input module's part: the arrow keys move the selection along the selectables' navigation, Return submits to it.
		protected virtual void Update()
		{
			if (current != this || selected == null || !sendNavigationEvents) return;
			// Only the frame an arrow key goes down counts here, whereas Unity's standalone input
			// module reads the Horizontal and Vertical axes and repeats the move while they are
			// held.
			var dir = Input.GetKeyDown(KeyCode.LeftArrow) ? MoveDirection.Left : Input.GetKeyDown(KeyCode.UpArrow) ? MoveDirection.Up : Input.GetKeyDown(KeyCode.RightArrow) ? MoveDirection.Right : Input.GetKeyDown(KeyCode.DownArrow) ? MoveDirection.Down : MoveDirection.None;
			if (dir != MoveDirection.None) ExecuteEvents.Execute(selected, new AxisEventData(this) { moveDir = dir }, ExecuteEvents.moveHandler);
			if (Input.GetKeyDown(KeyCode.Return)) ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.submitHandler);
		}
	}

	public class BaseEventData
	{
		readonly EventSystem system;
		public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
		public GameObject selectedObject
		{
			get { return system != null ? system.currentSelectedGameObject : null; }
			set { if (system != null) system.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public enum MoveDirection { Left, Up, Right, Down, None }

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
		public MoveDirection moveDir { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { }
	public interface IDragHandler : IEventSystemHandler { }
	public interface IEndDragHandler : IEventSystemHandler { }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { }
	public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);
		public static EventFunction<IMoveHandler> moveHandler => (h, d) => h.OnMove((AxisEventData)d);
		public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);

		// Calls the handler on every enabled component of the target that implements T; true if any did.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in target.GetComponents<Component>())
			{
				if (!(c is T h) || c == null) continue;
				if (c is Behaviour b && !b.isActiveAndEnabled) continue;
				try { functor(h, eventData); any = true; }
				catch (System.Exception ex) { Debug.LogException(ex); }
			}
			return any;
		}
	}
}
