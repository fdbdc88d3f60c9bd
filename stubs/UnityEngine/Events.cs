// Stand-in for the Unity engine written for this project (not Unity's code): UnityEvent with runtime
// and persistent listeners, and the pointer events (EventSystem, EventTrigger), from the game's calls.
// The host wires persistent listeners in code where Unity's editor would have stored them in a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>How a persistent call gets its argument: the event's (EventDefined, falling back to a method
    /// without parameters), none (Void), or the stored one.</summary>
    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    /// <summary>A listener stored with the object (copied by Instantiate, its target remapped into the copy).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public object argument;

        static IEnumerable<MethodInfo> Methods(Type type, string name) {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition) yield return m;
        }

        internal void Invoke(object[] eventArgs, Type[] eventTypes) {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            List<MethodInfo> found = Methods(target.GetType(), methodName).ToList();
            MethodInfo m = null;
            object[] args = null;
            bool stored = mode != PersistentListenerMode.EventDefined && mode != PersistentListenerMode.Void;
            if (stored) {
                m = found.FirstOrDefault(x => x.GetParameters().Length == 1 && Accepts(x.GetParameters()[0].ParameterType));
                if (m != null) args = new[] { Convert(argument, m.GetParameters()[0].ParameterType) };
            } else {
                if (mode == PersistentListenerMode.EventDefined) {
                    m = found.FirstOrDefault(x => x.GetParameters().Select(p => p.ParameterType)
                        .SequenceEqual(eventTypes, new AssignableFrom()));
                    args = eventArgs;
                }
                if (m == null) {
                    m = found.FirstOrDefault(x => x.GetParameters().Length == 0);
                    args = null;
                }
            }
            if (m == null) { Debug.LogError("Persistent listener: no method " + target.GetType().Name + "." + methodName + " for " + mode); return; }
            try { m.Invoke(target, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        bool Accepts(Type p) {
            if (argument == null) return typeof(Object).IsAssignableFrom(p) || !p.IsValueType;
            if (p.IsInstanceOfType(argument)) return true;
            return p.IsPrimitive && argument is IConvertible && !(argument is string);
        }
        static object Convert(object v, Type p) { return v == null || p.IsInstanceOfType(v) ? v : System.Convert.ChangeType(v, p); }

        class AssignableFrom : IEqualityComparer<Type>
        {
            public bool Equals(Type param, Type given) { return param.IsAssignableFrom(given); }
            public int GetHashCode(Type t) { return 0; }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Runtime = new List<Delegate>();

        List<Delegate> Runtime { get { return m_Runtime ?? (m_Runtime = new List<Delegate>()); } }
        internal abstract Type[] ArgumentTypes { get; }

        /// <summary>Stand-in for the editor's wiring: calls target.methodName (public or not) when the event is
        /// invoked, before the runtime listeners. With no argument, the method takes the event's arguments if it
        /// has such an overload, else none; a given argument (Object, int, float, string, bool) is passed instead.
        /// A listener whose target is null or destroyed is skipped; an exception in it is logged.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null) {
            PersistentListenerMode mode = argument == null ? PersistentListenerMode.EventDefined
                : argument is Object ? PersistentListenerMode.Object : argument is int ? PersistentListenerMode.Int
                : argument is float ? PersistentListenerMode.Float : argument is string ? PersistentListenerMode.String
                : argument is bool ? PersistentListenerMode.Bool : throw new ArgumentException("Unsupported persistent argument " + argument.GetType());
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, mode = mode, argument = argument });
        }
        /// <summary>As above with an explicit mode (e.g. Void to pick the overload without parameters, Object with a null argument).</summary>
        public void AddPersistentListener(Object target, string methodName, PersistentListenerMode mode, object argument = null) {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, mode = mode, argument = argument });
        }

        protected void AddCall(Delegate call) { if (call != null) Runtime.Add(call); }
        protected void RemoveCall(Delegate call) { Runtime.RemoveAll(d => d.Equals(call)); }
        public void RemoveAllListeners() { Runtime.Clear(); }

        /// <summary>Persistent calls first, then the runtime listeners as they were when the event was invoked.</summary>
        protected void InvokeAll<TAction>(object[] args, Action<TAction> call) where TAction : class {
            foreach (PersistentCall p in m_PersistentCalls.ToList()) {
                try { p.Invoke(args, ArgumentTypes); } catch (Exception ex) { Debug.LogException(ex); }
            }
            foreach (Delegate d in Runtime.ToList()) {
                try { call(d as TAction); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        internal override Type[] ArgumentTypes { get { return Type.EmptyTypes; } }
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeAll<UnityAction>(new object[0], a => a()); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        internal override Type[] ArgumentTypes { get { return new[] { typeof(T0) }; } }
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokeAll<UnityAction<T0>>(new object[] { arg0 }, a => a(arg0)); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        internal override Type[] ArgumentTypes { get { return new[] { typeof(T0), typeof(T1) }; } }
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll<UnityAction<T0, T1>>(new object[] { arg0, arg1 }, a => a(arg0, arg1)); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        /// <summary>The first enabled EventSystem, or null.</summary>
        public static EventSystem current { get { systems.RemoveAll(s => s == null); return systems.FirstOrDefault(); } }
        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    /// <summary>Calls the entries whose eventID matches the pointer event it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } set { m_Delegates = value; } }

        void Execute(EventTriggerType id, BaseEventData data) {
            foreach (Entry e in triggers.ToList())
                if (e != null && e.eventID == id && e.callback != null) e.callback.Invoke(data);
        }
        /// <summary>
        /// Only these five pointer handlers call Execute in this stub, so entries whose eventID is
        /// Drag, Drop, Scroll, Select, Submit or any other non-pointer type are never invoked.
        /// Unity's EventTrigger implements a handler for every EventTriggerType.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}
