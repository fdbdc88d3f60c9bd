// Stand-in for the Unity engine (not Unity's code): the player loop that the host drives. It sends
// the messages (Awake, OnEnable, Start, Update, ...), runs coroutines and Invoke timers, destroys
// objects at the end of a frame, copies objects for Instantiate and loads scenes through the builders
// that the host registers. Exceptions in messages are logged and the game goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingAsync;
        static float fixedAccumulator;
        static bool loading;

        /// <summary>True while the host builds prefabs: such objects are assets, outside every scene.</summary>
        public static bool BuildingAsset { get; set; }
        public static string ActiveScene { get; private set; } = "";
        public static bool QuitRequested { get; private set; }
        /// <summary>Where Debug.Log and logged exceptions go; the host prints them.</summary>
        public static Action<string> Log = Console.WriteLine;
        public static IEnumerable<GameObject> Roots { get { return roots.ToList(); } }

        public static void RegisterScene(string name, Action build) {
            if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
            builders[name] = build;
        }
        public static bool HasScene(string name) { return builders.ContainsKey(name); }
        internal static int BuildIndex(string name) { return sceneOrder.IndexOf(name); }
        internal static string SceneAt(int index) { return sceneOrder[index]; }

        /// <summary>Removes every object and timer, for a fresh start (tests).</summary>
        public static void Reset() {
            foreach (GameObject g in roots.ToList()) DestroyNow(g);
            roots.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            pendingScene = null; pendingAsync = null; QuitRequested = false; ActiveScene = "";
            Time.Reset(); Input.Reset(); SceneManager.ClearEvents();
        }

        // ---------------------------------------------------------------- messages
        internal static MethodInfo FindMethod(Type type, string name) {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            return methods[key] = found;
        }

        /// <summary>Calls a message method by name, as Unity does; an exception is logged.</summary>
        public static object Send(object target, string name, params object[] args) {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] call = ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? args[i] : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
            try {
                object result = m.Invoke(target, call);
                // Only Start and the OnMouse messages have a returned IEnumerator run as a
                // coroutine here; Unity also runs messages such as OnCollisionEnter as coroutines
                // when they return one, which this stub does not.
                if (result is IEnumerator e && target is MonoBehaviour mb && (name == "Start" || name.StartsWith("OnMouse"))) StartCoroutine(mb, e, null);
                return result;
            } catch (TargetInvocationException ex) {
                LogException(ex.InnerException);
            }
            return null;
        }
        internal static void LogException(Exception ex) { Log(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace); }

        static IEnumerable<GameObject> LiveObjects() { return roots.ToList().SelectMany(r => r.Tree(false)); }
        static IEnumerable<MonoBehaviour> LiveBehaviours() {
            return LiveObjects().SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>();
        }
        internal static IEnumerable<Object> SceneComponents(Type type, bool includeInactive) {
            var objects = roots.ToList().SelectMany(r => r.Tree(includeInactive));
            if (type == typeof(GameObject)) return objects.Cast<Object>();
            return objects.SelectMany(g => g.components.ToList()).Where(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        /// <summary>Sends a message to every active behaviour (OnApplicationQuit, OnApplicationFocus, ...).</summary>
        public static void Broadcast(string name, params object[] args) {
            foreach (MonoBehaviour b in LiveBehaviours().ToList())
                if (!b.destroyed && b.enabledFlag) Send(b, name, args);
        }

        static void Awaken(Component c) {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour) Send(c, "Awake");
        }

        internal static void ComponentAdded(Component c) {
            if (loading || c.go.isAsset || !c.go.activeInHierarchy) return;
            Awaken(c);
            if (c is MonoBehaviour b && b.enabledFlag && !b.destroyed) Send(b, "OnEnable");
        }

        /// <summary>An object's active state in the hierarchy changed: sends Awake/OnEnable or OnDisable down the tree.</summary>
        internal static void ActivationChanged(GameObject go, bool nowActive) {
            if (loading || go.isAsset) return;
            Activate(go, nowActive);
        }
        static void Activate(GameObject go, bool nowActive) {
            foreach (Component c in go.components.ToList()) {
                if (c.destroyed) continue;
                if (nowActive) {
                    if (!go.activeInHierarchy) return;
                    Awaken(c);
                    if (c is MonoBehaviour b && b.enabledFlag && go.activeInHierarchy) Send(b, "OnEnable");
                } else if (c is MonoBehaviour b && c.awoken) {
                    if (b.enabledFlag) Send(b, "OnDisable");
                    StopCoroutines(b, co => true);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelfFlag && !child.destroyed) Activate(child.gameObject, nowActive);
        }

        // ---------------------------------------------------------------- destroy
        internal static void ScheduleDestroy(Object obj, float t) {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj) {
            if (obj == null) return;
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToList()) DestroyComponent(c, active);
                go.destroyed = true;
                Transform p = go.transform.parent;
                if (p != null) p.children.Remove(go.transform); else roots.Remove(go);
            } else if (obj is Component comp) {
                // Destroying a Transform removes its whole GameObject here, whereas Unity refuses
                // to destroy a Transform and logs an error.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.go.activeInHierarchy);
                comp.go.components.Remove(comp);
            } else {
                obj.destroyed = true;
            }
        }
        static void DestroyComponent(Component c, bool active) {
            if (c is MonoBehaviour b && c.awoken) {
                if (active && b.enabledFlag) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
            invokes.RemoveAll(i => i.Target == c);
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            co.Stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
            foreach (Coroutine co in coroutines.Where(c => c.Owner == owner && which(c)).ToList()) {
                co.Done = true;
                coroutines.Remove(co);
            }
        }

        static void Step(Coroutine co) {
            co.LastFrame = Time.frameCount;
            co.Wait = null;
            while (!co.Done) {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception ex) {
                    LogException(ex);
                    moved = false;
                    co.Stack.Clear();
                }
                if (co.Done) return;
                if (!moved) {
                    if (co.Stack.Count > 0) co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.Done = true; coroutines.Remove(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.Stack.Push(nested); continue; }
                if (current is WaitForSeconds ws) co.ResumeAt = Time.time + ws.seconds;
                else if (current is WaitForSecondsRealtime wr) co.ResumeAt = Time.unscaledTime + wr.seconds;
                co.Wait = current;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame) {
            object w = co.Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.LastFrame == Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.ResumeAt;
            if (w is WaitForSecondsRealtime) return Time.unscaledTime >= co.ResumeAt;
            if (w is Coroutine other) return other.Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame) {
            foreach (Coroutine co in coroutines.ToList())
                if (!co.Done && co.Owner && co.Owner.go.activeInHierarchy && Ready(co, endOfFrame)) Step(co);
        }

        // ---------------------------------------------------------------- Invoke
        internal class InvokeCall { public MonoBehaviour Target; public string Method; public float At; }
        internal static void AddInvoke(MonoBehaviour target, string method, float time) {
            invokes.Add(new InvokeCall { Target = target, Method = method, At = Time.time + time });
        }
        static void RunInvokes() {
            foreach (InvokeCall call in invokes.ToList()) {
                if (!invokes.Contains(call) || Time.time < call.At) continue;
                invokes.Remove(call);
                if (call.Target) Send(call.Target, call.Method);
            }
        }

        // ---------------------------------------------------------------- frame
        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Frame(float dt) {
            Time.Advance(dt);
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0) {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (MonoBehaviour b in LiveBehaviours().ToList())
                    if (b.enabledFlag && b.started && !b.destroyed) Send(b, "FixedUpdate");
            }
            List<MonoBehaviour> live = LiveBehaviours().ToList();
            foreach (MonoBehaviour b in live)
                if (!b.started && b.enabledFlag && !b.destroyed && b.go.activeInHierarchy) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in live)
                if (b.started && b.enabledFlag && !b.destroyed && b.go.activeInHierarchy) Send(b, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (Component c in LiveObjects().SelectMany(g => g.components.ToList()).ToList())
                if (!c.destroyed && (!(c is Behaviour bh) || bh.enabledFlag) && c.go.activeInHierarchy) {
                    try { c.EngineUpdate(); } catch (Exception ex) { LogException(ex); }
                }
            foreach (MonoBehaviour b in LiveBehaviours().ToList())
                if (b.started && b.enabledFlag && !b.destroyed) Send(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in destroyQueue.ToList())
                if (Time.time >= d.Value) {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            Input.EndFrame();
            if (pendingAsync != null) {
                // Progress rises by a fixed 0.3 each frame (0.3, 0.6, then clamped at 0.9), so a
                // scene with activation allowed loads on the third frame after the request
                // whatever its size; Unity's progress follows the real loading work.
                pendingAsync.progress = Math.Min(0.9f, pendingAsync.progress + 0.3f);
                if (pendingAsync.allowSceneActivation && pendingAsync.progress >= 0.9f) {
                    AsyncOperation op = pendingAsync;
                    pendingAsync = null;
                    LoadNow(op.sceneName);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (pendingScene != null) {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }

        /// <summary>Ends the program as Application.Quit does: OnApplicationQuit goes to every active behaviour.</summary>
        internal static void Quit() {
            if (QuitRequested) return;
            QuitRequested = true;
            Broadcast("OnApplicationQuit");
        }

        // ---------------------------------------------------------------- scenes
        internal static void RequestLoad(string name) {
            if (!builders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            pendingScene = name;
        }
        internal static AsyncOperation RequestLoadAsync(string name) {
            var op = new AsyncOperation { sceneName = name };
            if (!builders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return op; }
            pendingAsync = op;
            return op;
        }

        /// <summary>Loads a scene at once: every object not kept with DontDestroyOnLoad goes, the scene's builder
        /// makes the new objects, their fields are "deserialized", then Awake/OnEnable, sceneLoaded and
        /// OnLevelWasLoaded follow; Start comes before their first Update.</summary>
        public static void LoadNow(string name) {
            foreach (GameObject g in roots.ToList()) if (!g.keep) DestroyNow(g);
            destroyQueue.RemoveAll(d => d.Key == null);
            ActiveScene = name;
            var before = new HashSet<GameObject>(roots);
            loading = true;
            try { builders[name](); } catch (Exception ex) { LogException(ex); } finally { loading = false; }
            List<GameObject> fresh = roots.Where(g => !before.Contains(g)).ToList();
            foreach (GameObject g in fresh)
                foreach (Component c in g.Tree(true).SelectMany(o => o.components).ToList()) Deserialized(c);
            foreach (GameObject g in fresh) if (g.activeSelfFlag && !g.destroyed) Activate(g, true);
            Time.LevelLoaded();
            Scene scene = SceneManager.GetActiveScene();
            SceneManager.RaiseLoaded(scene);
            Broadcast("OnLevelWasLoaded", scene.buildIndex);
        }

        static void Deserialized(Component c) {
            if (c is Transform) return;
            var seen = new HashSet<object>();
            foreach (FieldInfo f in SerializedFields(c.GetType())) WalkReceivers(f.GetValue(c), seen);
            if (c is ISerializationCallbackReceiver r) {
                try { r.OnAfterDeserialize(); } catch (Exception ex) { LogException(ex); }
            }
        }
        static void WalkReceivers(object v, HashSet<object> seen) {
            if (v == null || v is Object || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || !seen.Add(v)) return;
            if (v is IEnumerable list && !(v is IDictionary)) { foreach (object o in list) WalkReceivers(o, seen); return; }
            if (!v.GetType().IsSerializable) return;
            var r = v as ISerializationCallbackReceiver;
            r?.OnBeforeSerialize();
            foreach (FieldInfo f in SerializedFields(v.GetType())) WalkReceivers(f.GetValue(v), seen);
            if (r != null) r.OnAfterDeserialize();
        }

        // ---------------------------------------------------------------- Instantiate
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        /// <summary>The fields Unity would store: public or [SerializeField] ones of the game's types, and
        /// every field of the stand-in's own types that is not [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type) {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour)
                     && t != typeof(Object) && t.Assembly != typeof(object).Assembly; t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly == engineAssembly || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> at) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.Copy();
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc) CopyFields(oc, pair.Value, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc2) ((Component)pair.Value).EngineCloned(oc2);
            foreach (GameObject g in copy.Tree(true)) g.isAsset = BuildingAsset;
            if (!copy.isAsset) roots.Add(copy);
            bool wasLoading = loading;
            loading = true;
            if (parent != null) copy.transform.SetParent(parent, worldStays);
            else if (source.transform.parent != null) { copy.transform.position = source.transform.position; copy.transform.rotation = source.transform.rotation; }
            if (at != null) { copy.transform.position = at.Item1; copy.transform.rotation = at.Item2; }
            loading = wasLoading;
            if (!loading && !copy.isAsset) {
                foreach (Component c in copy.Tree(true).SelectMany(o => o.components).ToList())
                    if (c is ISerializationCallbackReceiver r) { try { r.OnAfterDeserialize(); } catch (Exception ex) { LogException(ex); } }
                if (copy.activeInHierarchy) Activate(copy, true);
            }
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
            bool asset = BuildingAsset;
            BuildingAsset = true;
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            BuildingAsset = asset;
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components) {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) {
                if (child.destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            foreach (FieldInfo f in SerializedFields(from.GetType())) {
                if (CopyValue(f.GetValue(from), f.FieldType, map, out object v)) f.SetValue(to, v);
            }
        }

        static bool CopyValue(object v, Type declared, Dictionary<Object, Object> map, out object result) {
            result = v;
            if (v == null) return true;
            if (v is Object o) { if (map.TryGetValue(o, out Object c)) result = c; return true; }
            Type t = v.GetType();
            // A [Serializable] struct of the game's is copied field by field (its references remapped), as Unity does.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && (!t.IsSerializable || t.Assembly == engineAssembly)) return true;
            if (v is Delegate) return false;
            if (v is Array a) {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (CopyValue(a.GetValue(i), t.GetElementType(), map, out object e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, null, map, out object ce) ? ce : null);
                result = nl;
                return true;
            }
            if (!t.IsSerializable || t.Assembly == typeof(object).Assembly) return false;
            var receiver = v as ISerializationCallbackReceiver;
            receiver?.OnBeforeSerialize();
            object n;
            try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = FormatterServices.GetUninitializedObject(t); }
            CopyFields(v, n, map);
            (n as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            result = n;
            return true;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal float ResumeAt;
        internal int LastFrame;
        internal bool Done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
