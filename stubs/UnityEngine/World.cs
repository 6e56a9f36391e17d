// Stand-in for the Unity engine (UnityEngine): the simulated world behind the engine types —
// objects, messages, coroutines, Instantiate, destruction, scenes and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal object wait;
        internal int readyFrame;
        internal double resumeAt;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<GameObject> prefabObjects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static string pendingScene;

        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static string sceneName = "";

        // prefabDepth > 0: new objects belong to a prefab. suspend > 0: Awake/OnEnable wait.
        internal static int prefabDepth, suspend;

        internal static double time, fixedTime, realtime;
        internal static float deltaTime, timeScale = 1;
        /// <summary>
        /// Fixed at 0.02 s, and Time.fixedDeltaTime has no setter here, unlike Unity, where it can
        /// be changed.
        /// </summary>
        internal const float fixedDeltaTime = 0.02f;
        internal static bool inFixed;
        internal static int frameCount;
        internal static readonly List<string> labels = new List<string>();
        internal static List<string> lastLabels = new List<string>();

        internal static void Register(GameObject go)
        {
            if (go.isPrefab) prefabObjects.Add(go); else objects.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c._gameObject = go;
            go.components.Add(c);
            if (go.isPrefab) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) colliders.Add(col);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!Object.Alive(go)) return null;
            if (type == typeof(Transform)) return null;
            if (type == typeof(RectTransform)) return go._transform is RectTransform ? null : ReplaceTransform(go);
            if (type == typeof(Rigidbody) && Object.Alive(go.GetComponent<Rigidbody>()))
            {
                Debug.LogError("The component Rigidbody can't be added to '" + go.name + "' because it already has one.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var t = rc.m_Type0;
                // Only the first type of each RequireComponent is added; Unity also adds the
                // second and third types the attribute can name.
                if (t == typeof(RectTransform) ? !(go._transform is RectTransform) : !HasComponent(go, t)) AddComponent(go, t);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is Behaviour b) SyncBehaviour(b);
            return c;
        }

        static bool HasComponent(GameObject go, Type t)
        {
            foreach (var c in go.components)
                if (t.IsInstanceOfType(c) && !c.destroyed) return true;
            return false;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            var old = go._transform;
            var rt = new RectTransform();
            rt.CopyFrom(old);
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            rt._children = old._children;
            foreach (var child in rt._children) child._parent = rt;
            rt._gameObject = go;
            go.components[go.components.IndexOf(old)] = rt;
            go._transform = rt;
            old._children = new List<Transform>();
            old._parent = null;
            old.destroyed = true;
            return rt;
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition) { m = mi; break; }
            methodCache[(type, name)] = m;
            return m;
        }

        internal static void Invoke(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            var ps = m.GetParameters();
            var a = new object[ps.Length];
            for (int i = 0; i < a.Length; i++) a[i] = i < args.Length ? args[i] : null;
            try
            {
                var r = m.Invoke(mb, a);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); }
        }

        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m != null) Invoke(mb, m, args);
        }

        internal static void LogException(Exception e) { Debug.LogError(e.ToString()); }

        internal static void SyncBehaviour(Behaviour b)
        {
            var go = b._gameObject;
            if (suspend > 0 || go == null || go.isPrefab || b.destroyed || !(b is MonoBehaviour mb)) return;
            if (go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Send(mb, "Awake");
            }
            bool on = go.activeInHierarchy && b._enabled && !b.destroyed && b.awoken;
            if (on && !b.onEnableSent)
            {
                b.onEnableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!on && b.onEnableSent)
            {
                b.onEnableSent = false;
                Send(mb, "OnDisable");
            }
            if (!go.activeInHierarchy) StopAll(mb);
        }

        internal static void Sync(GameObject go)
        {
            if (suspend > 0 || !Object.Alive(go) || go.isPrefab) return;
            SyncTree(go._transform);
        }

        static void SyncTree(Transform t)
        {
            var go = t.gameObject;
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && c._gameObject == go) SyncBehaviour(b);
            foreach (var child in t._children.ToArray()) SyncTree(child);
        }

        static void SyncRoots()
        {
            foreach (var go in objects.ToArray())
                if (Object.Alive(go) && go._transform._parent == null) Sync(go);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Object.Alive(mb) || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)mb && co.root == routine) co.done = true;
        }

        static void StopAll(MonoBehaviour mb)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)mb) co.done = true;
        }

        static void Step(Coroutine co)
        {
            bool moved;
            try { moved = co.root.MoveNext(); }
            catch (Exception e) { LogException(e); co.done = true; return; }
            if (co.done) return;
            if (!moved) { co.done = true; return; }
            var y = co.root.Current;
            co.wait = y;
            co.readyFrame = frameCount + 1;
            if (y is WaitForSeconds w) co.resumeAt = time + w.seconds;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || frameCount < co.readyFrame) return false;
            if (co.wait is WaitForSeconds) return time >= co.resumeAt - 1e-6;
            // Any other yielded value, including a nested Coroutine or an AsyncOperation, resumes
            // on the next frame; Unity waits until that coroutine ends or the operation is done.
            return true;
        }

        static void CoroutinePass(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && Ready(co, endOfFrame)) Step(co);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            suspend++;
            try
            {
                root = CloneTree(srcGo._transform, map, null);
                root.name = srcGo.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyComponent(c, (Component)pair.Value, map);
                if (parent != null) root._transform.SetParentKeepLocal(parent);
                else
                {
                    root._transform._lp = srcGo._transform.position;
                    root._transform._lr = srcGo._transform.rotation;
                }
            }
            finally { suspend--; }
            Sync(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(Transform src, Dictionary<Object, Object> map, Transform parent)
        {
            var sgo = src.gameObject;
            var go = new GameObject(sgo.name) { tag = sgo.tag, layer = sgo.layer };
            go._activeSelf = sgo._activeSelf;
            map[sgo] = go;
            if (src is RectTransform) ReplaceTransform(go);
            go._transform.CopyFrom(src);
            map[src] = go._transform;
            go._transform.SetParentKeepLocal(parent);
            foreach (var c in sgo.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, cc);
                map[c] = cc;
            }
            foreach (var child in src._children) CloneTree(child, map, go._transform);
            return go;
        }

        static bool IsEngineType(Type t)
        {
            var ns = t.Namespace;
            return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        // Engine components keep every setting; scripts copy what Unity serializes: public and
        // [SerializeField] fields of serializable types (no events), the rest keep initialisers.
        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst)._enabled = sb._enabled;
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (NotSerialized(f)) continue;
                    if (engine) f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    else if (IsSerializedField(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerializedField(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsLiteral && !NotSerialized(f)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            // List<T> fields and the game's [Serializable] classes and structs count as not
            // serializable, so clones keep their initialisers for them, whereas Unity copies both.
            return IsEngineType(t) && t.IsValueType;
        }

        static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (v is Array arr && arr.Rank == 1)
            {
                var copy = Array.CreateInstance(v.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            return v;
        }

        // ---- destruction ----

        internal static void Destroy(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (obj is GameObject g && g.isPrefab) { Debug.LogError("Destroying assets is not permitted."); return; }
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            var list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in list)
            {
                if (!Object.Alive(o)) continue;
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c) DestroyComponentNow(c);
                else o.destroyed = true;
            }
        }

        static void DestroyNow(GameObject go)
        {
            go.dying = true;
            Sync(go);
            go._transform._parent?._children.Remove(go._transform);
            go._transform._parent = null;
            // No OnDestroy is sent to the scripts of the object or its children, only OnDisable
            // through the Sync above; Unity calls OnDestroy on each script that had been awoken.
            MarkDestroyed(go._transform);
        }

        static void MarkDestroyed(Transform t)
        {
            var go = t.gameObject;
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopAll(mb);
            }
            foreach (var child in t._children) MarkDestroyed(child);
        }

        static void DestroyComponentNow(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                // Here too only OnDisable is sent; Unity follows it with OnDestroy.
                if (mb.onEnableSent) { mb.onEnableSent = false; Send(mb, "OnDisable"); }
                StopAll(mb);
            }
            c._gameObject?.components.Remove(c);
            c.destroyed = true;
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed);
        }

        // ---- scenes ----

        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            if (op != null) pendingOps.Add(op);
        }

        internal static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            foreach (var go in objects.ToArray())
                if (Object.Alive(go) && go._transform._parent == null && !go.dontDestroy) DestroyNow(go);
            Compact();
            sceneName = name;
            suspend++;
            try { build(); }
            finally { suspend--; }
            SyncRoots();
        }

        // ---- frame ----

        internal static void RunFrame()
        {
            frameCount++;
            Input.BeginFrame();
            realtime += 1.0 / 60;
            deltaTime = (float)(timeScale / 60.0);
            time += timeScale / 60.0;
            StartPass();
            while (fixedTime + fixedDeltaTime <= time + 1e-9)
            {
                fixedTime += fixedDeltaTime;
                inFixed = true;
                try
                {
                    Pass("FixedUpdate");
                    Physics.Step();
                }
                finally { inFixed = false; }
            }
            StartPass();
            Pass("Update");
            CoroutinePass(false);
            try { Host.RaiseTicked(); }
            catch (Exception e) { LogException(e); }
            RootMotionPass();
            Pass("LateUpdate");
            AnimatorIKPass();
            labels.Clear();
            // OnGUI runs once per frame here; Unity can call it several times a frame, once for
            // each GUI event such as layout and repaint.
            Pass("OnGUI");
            lastLabels = new List<string>(labels);
            CoroutinePass(true);
            ProcessDestroys();
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                LoadSceneNow(s);
                // Async loads report done at the end of the frame they were requested in and
                // expose no progress, whereas Unity's isDone turns true only in a later frame.
                foreach (var op in pendingOps) op.isDone = true;
                pendingOps.Clear();
            }
            Compact();
        }

        static void StartPass()
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.isActiveAndEnabled && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
        }

        static void Pass(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.isActiveAndEnabled && mb.started) Send(mb, message);
        }

        // No script runs here, so the object list cannot change while it is walked.
        static void RootMotionPass()
        {
            foreach (var go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Animator a && a.enabled && !a.destroyed && a.rootSpeed != 0)
                        go._transform.position += go._transform.forward * (a.speed * a.rootSpeed * deltaTime);
            }
        }

        static void AnimatorIKPass()
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.isActiveAndEnabled || !mb.started || FindMethod(mb.GetType(), "OnAnimatorIK") == null) continue;
                var animator = mb.GetComponent<Animator>();
                // Sent once a frame with layer index 0; Unity sends OnAnimatorIK for each animator
                // layer whose IK Pass is on.
                if (Object.Alive(animator) && animator.enabled) Send(mb, "OnAnimatorIK", 0);
            }
        }

        internal static void Reset()
        {
            foreach (var go in objects) MarkDestroyed(go._transform);
            foreach (var go in prefabObjects) MarkDestroyed(go._transform);
            objects.Clear(); behaviours.Clear(); colliders.Clear(); prefabObjects.Clear();
            coroutines.Clear(); pendingDestroy.Clear(); pendingOps.Clear(); pendingScene = null;
            scenes.Clear(); prefabBuilders.Clear(); prefabs.Clear();
            sceneName = "";
            prefabDepth = suspend = 0;
            time = fixedTime = realtime = 0;
            deltaTime = 0; timeScale = 1; inFixed = false; frameCount = 0;
            labels.Clear(); lastLabels = new List<string>();
            Physics.Reset();
        }
    }
}
