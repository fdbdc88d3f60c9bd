// Stand-in for the Unity engine (not Unity's code), written for this project from its scripts' calls:
// the Animator and a small state-machine controller that the host defines in code per kind of object.
// Nothing is drawn: only states, their timing, parameters, transitions, animation events and
// StateMachineBehaviour callbacks are kept. Transitions are instant (no blending).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        string parameterName;
        public string name { get { return parameterName; } set { parameterName = value; nameHash = Animator.StringToHash(value); } }
        public int nameHash { get; private set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
        internal float Default { get { return type == AnimatorControllerParameterType.Float ? defaultFloat : type == AnimatorControllerParameterType.Int ? defaultInt : defaultBool ? 1 : 0; } }
    }

    public class RuntimeAnimatorController : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        int shortHash, fullHash;
        float clipLength, time;
        bool looping;
        internal AnimatorStateInfo(AnimatorController.State s, float normalizedTime) {
            shortHash = s.shortHash;
            fullHash = s.fullHash;
            clipLength = s.length;
            looping = s.loop;
            time = normalizedTime;
        }
        /// <summary>True for the state's name or its "Layer.State" path.</summary>
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == shortHash || h == fullHash; }
        public int shortNameHash { get { return shortHash; } }
        public int fullPathHash { get { return fullHash; } }
        public float length { get { return clipLength; } }
        /// <summary>Clip lengths played since the state was entered: the integer part counts loops.</summary>
        public float normalizedTime { get { return time; } }
        public float speed { get { return 1f; } }
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return looping; } }
    }

    /// <summary>A condition of a transition on one parameter.</summary>
    public sealed class AnimatorCondition
    {
        internal enum Mode { If, IfNot, Greater, Less, Equals, NotEqual }
        internal string parameter;
        internal int hash;
        internal Mode mode;
        internal float threshold;
        internal AnimatorControllerParameterType impliedType;
        static AnimatorCondition Make(string p, Mode m, float t, AnimatorControllerParameterType type) {
            return new AnimatorCondition { parameter = p, hash = Animator.StringToHash(p), mode = m, threshold = t, impliedType = type };
        }
        /// <summary>The trigger is set; taking the transition resets it.</summary>
        public static AnimatorCondition Trigger(string name) { return Make(name, Mode.If, 0, AnimatorControllerParameterType.Trigger); }
        public static AnimatorCondition True(string name) { return Make(name, Mode.If, 0, AnimatorControllerParameterType.Bool); }
        public static AnimatorCondition False(string name) { return Make(name, Mode.IfNot, 0, AnimatorControllerParameterType.Bool); }
        public static AnimatorCondition Greater(string name, float value) { return Make(name, Mode.Greater, value, AnimatorControllerParameterType.Float); }
        public static AnimatorCondition Less(string name, float value) { return Make(name, Mode.Less, value, AnimatorControllerParameterType.Float); }
        public static AnimatorCondition Equal(string name, int value) { return Make(name, Mode.Equals, value, AnimatorControllerParameterType.Int); }
        public static AnimatorCondition NotEqual(string name, int value) { return Make(name, Mode.NotEqual, value, AnimatorControllerParameterType.Int); }

        internal bool Holds(float v) {
            switch (mode) {
                case Mode.If: return v != 0;
                case Mode.IfNot: return v == 0;
                case Mode.Greater: return v > threshold;
                case Mode.Less: return v < threshold;
                case Mode.Equals: return v == threshold;
                default: return v != threshold;
            }
        }
    }

    /// <summary>A state machine defined in code by the host: layers (in the order added, index 0 first) of
    /// named states, each with a clip length, looping or not, StateMachineBehaviours and animation events;
    /// transitions on parameters or at an exit time; parameters with defaults. The first state added to a
    /// layer is its default state. Every method returns the controller, for chaining.</summary>
    public class AnimatorController : RuntimeAnimatorController
    {
        internal class Layer { public string name; public readonly List<State> states = new List<State>(); public State defaultState; public readonly List<Transition> anyState = new List<Transition>(); }
        internal class State {
            public string name; public int shortHash, fullHash; public float length; public bool loop;
            public Func<StateMachineBehaviour>[] behaviours;
            public readonly List<Event> events = new List<Event>();
            public readonly List<Transition> transitions = new List<Transition>();
        }
        internal class Transition { public State to; public float exitTime = float.NaN; public AnimatorCondition[] conditions; }
        internal class Event { public float time; public string method; public object argument; }

        internal readonly List<Layer> layers = new List<Layer>();
        internal readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public AnimatorController AddLayer(string name) { layers.Add(new Layer { name = name }); return this; }

        /// <summary>Declares a parameter; conditions declare the ones they name if this was not called.</summary>
        public AnimatorController AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f) {
            parameters.RemoveAll(p => p.name == name);
            parameters.Add(new AnimatorControllerParameter { name = name, type = type, defaultFloat = defaultValue, defaultInt = (int)defaultValue, defaultBool = defaultValue != 0 });
            return this;
        }

        /// <summary>Adds a state of a clip lasting length seconds. Each behaviour factory is called once per
        /// Animator that uses the controller (each Animator has its own instances), then Awake is sent.</summary>
        public AnimatorController AddState(int layer, string name, float length, bool loop, params Func<StateMachineBehaviour>[] behaviours) {
            Layer l = layers[layer];
            var s = new State { name = name, shortHash = Animator.StringToHash(name), fullHash = Animator.StringToHash(l.name + "." + name),
                                length = length, loop = loop, behaviours = behaviours };
            l.states.Add(s);
            if (l.defaultState == null) l.defaultState = s;
            return this;
        }

        /// <summary>A transition taken as soon as all conditions hold; from null is any state (which goes to
        /// the current state again only when fired by a trigger).</summary>
        public AnimatorController AddTransition(int layer, string from, string to, params AnimatorCondition[] conditions) {
            return Add(layer, from, new Transition { to = Find(layer, to), conditions = conditions });
        }
        /// <summary>A transition taken once the state's normalized time reaches exitTime (1 = the clip's end;
        /// below 1 on a looping state: at that point of every loop) and all conditions hold.</summary>
        public AnimatorController AddExitTransition(int layer, string from, string to, float exitTime, params AnimatorCondition[] conditions) {
            return Add(layer, from, new Transition { to = Find(layer, to), exitTime = exitTime, conditions = conditions });
        }
        AnimatorController Add(int layer, string from, Transition t) {
            foreach (AnimatorCondition c in t.conditions)
                if (!parameters.Any(p => p.name == c.parameter)) AddParameter(c.parameter, c.impliedType);
            (from == null ? layers[layer].anyState : Find(layer, from).transitions).Add(t);
            return this;
        }

        /// <summary>At normalizedTime of the state (of every loop if it loops) the method is called on every
        /// MonoBehaviour of the Animator's object, with the argument if one is given.</summary>
        public AnimatorController AddEvent(int layer, string state, float normalizedTime, string methodName, object argument = null) {
            Find(layer, state).events.Add(new Event { time = normalizedTime, method = methodName, argument = argument });
            return this;
        }

        internal State Find(int layer, string name) {
            State s = layers[layer].states.FirstOrDefault(x => x.name == name);
            if (s == null) throw new ArgumentException("No state '" + name + "' in layer " + layer + " of " + this.name);
            return s;
        }
        internal bool IsTrigger(int hash) { return parameters.Any(p => p.type == AnimatorControllerParameterType.Trigger && p.nameHash == hash); }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        [NonSerialized] Dictionary<int, float> values = new Dictionary<int, float>();
        [NonSerialized] AnimatorController bound;
        [NonSerialized] LayerRun[] runs;

        class LayerRun {
            public AnimatorController.State state, exiting;
            public float time, exitingTime;
            public bool entered, fresh;
            public readonly Dictionary<AnimatorController.State, StateMachineBehaviour[]> behaviours = new Dictionary<AnimatorController.State, StateMachineBehaviour[]>();
        }

        public float speed { get; set; } = 1f;
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; bound = null; runs = null; } }

        static uint[] crcTable;
        /// <summary>The CRC-32 of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name) {
            if (crcTable == null) {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)~crc;
        }

        /// <summary>Starts using the controller: parameters take their defaults, each layer its default state
        /// (entered on the next update), each state gets its own behaviour instances.</summary>
        bool Ensure() {
            var c = controller as AnimatorController;
            if (c == null || c.layers.Count == 0) return false;
            if (bound == c) return true;
            bound = c;
            foreach (AnimatorControllerParameter p in c.parameters) values[p.nameHash] = p.Default;
            runs = new LayerRun[c.layers.Count];
            for (int i = 0; i < runs.Length; i++) {
                runs[i] = new LayerRun { state = c.layers[i].defaultState };
                foreach (AnimatorController.State s in c.layers[i].states) {
                    StateMachineBehaviour[] bs = (s.behaviours ?? new Func<StateMachineBehaviour>[0]).Select(f => f()).ToArray();
                    foreach (StateMachineBehaviour b in bs) Engine.Send(b, "Awake");
                    runs[i].behaviours[s] = bs;
                }
            }
            return true;
        }

        public AnimatorControllerParameter[] parameters { get { Ensure(); return bound == null ? new AnimatorControllerParameter[0] : bound.parameters.ToArray(); } }
        public int layerCount { get { return Ensure() ? runs.Length : 0; } }

        float Get(int id) { Ensure(); return values.TryGetValue(id, out float v) ? v : 0f; }
        void Set(int id, float v) { Ensure(); values[id] = v; }
        public void SetTrigger(string name) { Set(StringToHash(name), 1); }
        public void SetTrigger(int id) { Set(id, 1); }
        public void ResetTrigger(string name) { Set(StringToHash(name), 0); }
        public void ResetTrigger(int id) { Set(id, 0); }
        public void SetBool(string name, bool value) { Set(StringToHash(name), value ? 1 : 0); }
        public void SetBool(int id, bool value) { Set(id, value ? 1 : 0); }
        public bool GetBool(string name) { return Get(StringToHash(name)) != 0; }
        public bool GetBool(int id) { return Get(id) != 0; }
        public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Set(id, value); }
        public float GetFloat(string name) { return Get(StringToHash(name)); }
        public float GetFloat(int id) { return Get(id); }
        public void SetInteger(string name, int value) { Set(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Set(id, value); }
        public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
        public int GetInteger(int id) { return (int)Get(id); }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        /// <summary>Goes to the state (by name or "Layer.State" hash; layer -1 is the first layer having it) at
        /// normalizedTime; without a time, a state already playing goes on and another one starts at 0.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) {
            if (!Ensure()) { Debug.LogWarning("Animator is not playing an AnimatorController"); return; }
            for (int i = 0; i < runs.Length; i++) {
                if (layer >= 0 && i != layer) continue;
                AnimatorController.State s = bound.layers[i].states.FirstOrDefault(x =>
                    x.shortHash == stateNameHash || x.fullHash == stateNameHash);
                if (s == null) continue;
                if (float.IsNegativeInfinity(normalizedTime) && runs[i].state == s) return;
                Switch(runs[i], s, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
                return;
            }
            Debug.LogWarning("Animator.GotoState: State could not be found");
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            if (!Ensure() || layerIndex < 0 || layerIndex >= runs.Length || runs[layerIndex].state == null) return default(AnimatorStateInfo);
            return Info(runs[layerIndex].state, runs[layerIndex].time);
        }
        static AnimatorStateInfo Info(AnimatorController.State s, float time) { return new AnimatorStateInfo(s, time); }

        static void Switch(LayerRun r, AnimatorController.State to, float time) {
            if (r.entered && r.exiting == null) { r.exiting = r.state; r.exitingTime = r.time; }
            r.state = to;
            r.time = time;
            r.entered = false;
        }

        bool Alive { get { return !destroyed && enabledFlag && gameObject.activeInHierarchy && bound == controller; } }

        /// <summary>Each frame, per layer: pending exit/enter callbacks, time advances by deltaTime * speed, events
        /// crossed fire, then the first transition whose conditions hold is taken (any-state ones first), else
        /// the state's behaviours get OnStateUpdate.</summary>
        protected internal override void EngineUpdate() {
            if (!Ensure()) return;
            float dt = Time.deltaTime * speed;
            for (int i = 0; i < runs.Length && Alive; i++) UpdateLayer(i, dt);
        }

        void UpdateLayer(int i, float dt) {
            LayerRun r = runs[i];
            if (r.state == null) return;
            Settle(i);
            if (!r.entered || !Alive) return;
            AnimatorController.State s = r.state;
            float prev = r.time;
            r.time += s.length > 0 ? dt / s.length : dt > 0 ? 1f : 0f;
            bool fresh = r.fresh;
            r.fresh = false;
            FireEvents(r, s, prev, fresh);
            if (r.state != s || !r.entered || !Alive) { if (Alive) Settle(i); return; }
            AnimatorController.Transition t = bound.layers[i].anyState.FirstOrDefault(x => (x.to != s || x.conditions.Any(c => bound.IsTrigger(c.hash))) && Ready(x, s, prev, r.time))
                ?? s.transitions.FirstOrDefault(x => Ready(x, s, prev, r.time));
            if (t != null) {
                foreach (AnimatorCondition c in t.conditions)
                    if (bound.IsTrigger(c.hash)) values[c.hash] = 0;
                Switch(r, t.to, 0f);
                Settle(i);
            } else {
                foreach (StateMachineBehaviour b in r.behaviours[s]) Call(() => b.OnStateUpdate(this, Info(s, r.time), i));
            }
        }

        bool Ready(AnimatorController.Transition t, AnimatorController.State s, float prev, float now) {
            if (!t.conditions.All(c => c.Holds(values.TryGetValue(c.hash, out float v) ? v : 0f))) return false;
            if (float.IsNaN(t.exitTime)) return true;
            if (!s.loop || t.exitTime >= 1) return now >= t.exitTime;
            return Math.Floor(now - t.exitTime) > Math.Floor(prev - t.exitTime);
        }

        /// <summary>Sends the exit callbacks of a state left and the enter callbacks of the new one, again while
        /// those callbacks change the state (a few rounds at most; the rest waits for the next frame).</summary>
        void Settle(int i) {
            LayerRun r = runs[i];
            for (int round = 0; round < 4 && Alive && (r.exiting != null || !r.entered); round++) {
                if (r.exiting != null) {
                    AnimatorController.State old = r.exiting;
                    r.exiting = null;
                    foreach (StateMachineBehaviour b in r.behaviours[old]) Call(() => b.OnStateExit(this, Info(old, r.exitingTime), i));
                }
                if (!r.entered) {
                    r.entered = r.fresh = true;
                    AnimatorController.State now = r.state;
                    float at = r.time;
                    foreach (StateMachineBehaviour b in r.behaviours[now]) Call(() => b.OnStateEnter(this, Info(now, at), i));
                }
            }
        }

        void FireEvents(LayerRun r, AnimatorController.State s, float prev, bool fromStart) {
            for (long k = s.loop ? (long)Math.Floor(prev) : 0; k <= (s.loop ? (long)Math.Floor(r.time) : 0); k++)
                foreach (AnimatorController.Event e in s.events) {
                    float at = k + e.time;
                    if ((at > prev || fromStart && at == prev) && at <= r.time && r.state == s && Alive) Fire(e);
                }
        }

        void Fire(AnimatorController.Event e) {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) {
                MethodInfo m = Engine.FindMethod(mb.GetType(), e.method);
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object arg = e.argument;
                if (ps.Length == 1 && arg is IConvertible && (ps[0].ParameterType.IsPrimitive || ps[0].ParameterType == typeof(string)))
                    arg = Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture);
                if (arg == null) Engine.Send(mb, e.method); else Engine.Send(mb, e.method, arg);
            }
        }

        static void Call(Action a) { try { a(); } catch (Exception ex) { Engine.LogException(ex); } }
    }
}
