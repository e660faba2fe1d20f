// Stand-in for the Unity engine's player loop and scene loading. Not part of Unity's API:
// the host and the tests call Engine.RunFrame to run one frame, and Engine.Reset between scenes.
// The scene fill gives null serialized reference fields an object when a component comes alive,
// as a saved scene would have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> ticking = new List<Behaviour>();
        static readonly Dictionary<Type, bool> ticks = new Dictionary<Type, bool>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        public static int frameCount { get; private set; }

        class Invocation { public MonoBehaviour target; public string method; public float at; }

        /// <summary>Ends the current scene: every object goes, time starts again.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); ticking.Clear(); coroutines.Clear(); toDestroy.Clear(); invocations.Clear();
            Time.Reset();
            Random.InitState(12345);
            frameCount = 0;
            ResetHooks?.Invoke();
        }

        /// <summary>Stand-ins of other libraries that keep state per scene hook in here.</summary>
        public static event Action ResetHooks;
        /// <summary>Runs once a frame after the scripts' updates (DOTween's tweens, for instance).</summary>
        public static event Action FrameHooks;

        /// <summary>One frame of the given length: Start, Update, coroutines, invokes, LateUpdate, destroys.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            frameCount++;
            ticking.RemoveAll(b => b.destroyed);
            var live = ticking.ToList();
            foreach (var b in live)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    var result = Call(b, "Start");
                    if (result is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            foreach (var b in live)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            StepInvocations();
            StepCoroutines(false);
            foreach (var b in live)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            FrameHooks?.Invoke();
            StepCoroutines(true);
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
        }

        /// <summary>Sends a message (OnApplicationPause, OnApplicationQuit, …) to every live script, as the engine does.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Behaviours().ToList())
                if (b.isActiveAndEnabled) Call(b, message, args);
        }

        static IEnumerable<Behaviour> Behaviours() =>
            objects.ToList().SelectMany(g => g.components.ToList()).OfType<Behaviour>().Where(b => !b.destroyed);

        internal static IEnumerable<T> FindObjectsOfType<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>();

        static object Call(object target, string name, params object[] args)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == args.Length ? args : null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Whether a script type has a message the frame calls (Start, Update, LateUpdate).</summary>
        static bool Ticks(Type type)
        {
            if (!ticks.TryGetValue(type, out var has))
                ticks[type] = has = new[] { "Start", "Update", "LateUpdate" }.Any(m => Method(type, m) != null);
            return has;
        }

        static MethodInfo Method(Type type, string name)
        {
            var key = (type, name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                methods[key] = m;
            }
            return m;
        }

        internal static Component AddComponent(GameObject go, Type type, bool wake)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.components.Add(c);
            if (c is Behaviour b && Ticks(type)) ticking.Add(b);
            if (wake && go.activeInHierarchy) Wake(go);
            return c;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfValue = value;
            if (!was && go.activeInHierarchy) Wake(go);
            else if (was && !go.activeInHierarchy) Sleep(go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledValue == value) return;
            b.enabledValue = value;
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (value) Wake(b.gameObject);
            else if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void SetParent(Transform t, Transform parent)
        {
            bool was = t.gameObject.activeInHierarchy;
            t.SetParentRaw(parent);
            bool now = t.gameObject.activeInHierarchy;
            if (!was && now) Wake(t.gameObject);
            else if (was && !now) Sleep(t.gameObject);
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            if (go.destroyed) return;
            into.Add(go);
            foreach (var c in go.transform.children.ToList()) Subtree(c.gameObject, into);
        }

        /// <summary>Loads a scene's tree as Unity deserializes it: every script's serialized fields are filled, active or not; nothing wakes.</summary>
        public static void Load(GameObject root)
        {
            var tree = new List<GameObject>();
            Subtree(root, tree);
            foreach (var b in tree.SelectMany(g => g.components.ToList()).OfType<Behaviour>()) Fill(b, new List<Object>());
        }

        /// <summary>Brings a subtree that became active alive: scene fill, then Awake and OnEnable.</summary>
        static void Wake(GameObject root)
        {
            var tree = new List<GameObject>();
            Subtree(root, tree);
            var pending = tree.Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<Behaviour>()
                .Where(b => !b.destroyed && !b.awakened).ToList();
            foreach (var b in pending) Fill(b, new List<Object>());
            tree.Clear();
            Subtree(root, tree);
            foreach (var go in tree)
                foreach (var b in go.components.ToList().OfType<Behaviour>())
                {
                    if (b.destroyed || !go.activeInHierarchy) continue;
                    if (!b.awakened)
                    {
                        b.awakened = true;
                        Call(b, "Awake");
                    }
                    if (b.enabledValue && !b.onEnableCalled && go.activeInHierarchy)
                    {
                        b.onEnableCalled = true;
                        Call(b, "OnEnable");
                    }
                }
        }

        static void Sleep(GameObject root)
        {
            var tree = new List<GameObject>();
            Subtree(root, tree);
            foreach (var go in tree)
                foreach (var b in go.components.ToList().OfType<Behaviour>())
                    if (b.onEnableCalled)
                    {
                        b.onEnableCalled = false;
                        if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                        Call(b, "OnDisable");
                    }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    list.Add(f);
                }
            return serialized[type] = list.ToArray();
        }

        /// <summary>What a saved scene gives a serialized field that this one leaves null.</summary>
        static void Fill(object target, List<Object> above)
        {
            if (target is Object o) above.Add(o);
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.IsDefined(typeof(HideInInspector))) continue;
                var type = f.FieldType;
                var value = f.GetValue(target);
                if (type == typeof(string)) { if (value == null) f.SetValue(target, ""); continue; }
                var element = type.IsArray ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (element != null && typeof(Object).IsAssignableFrom(element))
                {
                    var list = (IList)value ?? (IList)(type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type));
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] as Object == null)
                            list[i] = Make(element, target, f.Name + i, above);
                    f.SetValue(target, list);
                    continue;
                }
                if (value != null && !(value is Object ov && ov.destroyed)) continue;
                if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(type));
                else if (typeof(Object).IsAssignableFrom(type)) f.SetValue(target, Make(type, target, f.Name, above));
            }
            above.Remove(target as Object);
        }

        static Object Make(Type type, object owner, string name, List<Object> above)
        {
            var same = above.LastOrDefault(a => type.IsInstanceOfType(a));
            if (same != null) return same;
            if (type.IsAbstract || type.IsInterface) return null;
            var parent = (owner as Component)?.transform;
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.transform.SetParentRaw(parent);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name);
                go.transform.SetParentRaw(parent);
                if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
                var c = AddComponent(go, type, false);
                if (c is Behaviour) Fill(c, above);
                return c;
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>A copy of an object, its children and its components' serialized fields; references inside the copied tree point at the copies.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                foreach (var f in SerializedFields(original.GetType())) f.SetValue(asset, f.GetValue(original));
                asset.name = original.name;
                return (T)asset;
            }
            var sourceGo = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            var copy = CloneTree(sourceGo, map);
            copy.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            copy.transform.SetParentRaw(parent);
            if (copy.activeInHierarchy) Wake(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            var st = src.transform;
            go.transform.localPosition = st.localPosition; go.transform.localScale = st.localScale; go.transform.localRotation = st.localRotation;
            if (st is RectTransform sr && go.transform is RectTransform dr)
            { dr.anchoredPosition = sr.anchoredPosition; dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; }
            map[st] = go.transform;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var nc = AddComponent(go, c.GetType(), false);
                    if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                    map[c] = nc;
                }
            foreach (var child in st.children.ToList())
                if (!child.destroyed) CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && t.Assembly != typeof(Engine).Assembly) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var nl = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) nl.Add(Remap(item, map));
                return nl;
            }
            return value;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
                if (c is Behaviour bd && bd.awakened) Call(bd, "OnDestroy");
                if (c is MonoBehaviour mb) { StopCoroutines(mb, null); CancelInvoke(mb, null); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = obj as GameObject ?? (obj as Transform)?.gameObject;
            if (go == null) { obj.destroyed = true; return; }
            if (go.activeInHierarchy) Sleep(go);
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (var comp in go.components.ToList()) if (!(comp is Transform)) DestroyNow(comp);
            go.transform.SetParentRaw(null);
            go.transform.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines)
                if (co.owner == owner && (routine == null || co.stack.Contains(routine))) co.done = true;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitingOn)
            {
                case null: return !endOfFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds w: return !endOfFrame && Time.time >= co.resumeAt;
                case WaitForSecondsRealtime w: return !endOfFrame && Time.realtimeSinceStartup >= co.resumeAt;
                case Coroutine inner: return !endOfFrame && inner.done;
                case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
                default: return !endOfFrame;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.owner == null || co.owner.destroyed) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = current;
                if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                if (current is WaitForSecondsRealtime wr) co.resumeAt = Time.realtimeSinceStartup + wr.seconds;
                return;
            }
            co.done = true;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) =>
            invocations.Add(new Invocation { target = target, method = method, at = Time.time + delay });

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            invocations.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            invocations.Any(i => i.target == (object)target && i.method == method);

        static void StepInvocations()
        {
            foreach (var inv in invocations.ToList())
            {
                if (inv.target.destroyed) { invocations.Remove(inv); continue; }
                if (Time.time < inv.at || !inv.target.isActiveAndEnabled) continue;
                invocations.Remove(inv);
                Call(inv.target, inv.method);
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class CustomYieldInstruction
    {
        public virtual bool keepWaiting => false;
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }
}
