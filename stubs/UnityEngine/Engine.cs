// Stand-in for the Unity player loop: the component lifecycle, the frame, coroutines, Instantiate's copy and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal interface ITick { void Tick(float deltaTime); }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
    }

    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<ITick> ticking = new List<ITick>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static int defer, frame;
        static float fixedAccumulator;
        static string[] layers;

        internal static string[] Layers
        {
            get
            {
                if (layers != null) return layers;
                var names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
                string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.json");
                if (File.Exists(path))
                {
                    var list = JsonNode.Parse(File.ReadAllText(path))["layers"].AsArray();
                    for (int i = 0; i < list.Count; i++)
                    {
                        while (names.Count <= i) names.Add("");
                        if (i >= 6) names[i] = (string)list[i];
                    }
                }
                return layers = names.ToArray();
            }
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToList()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); ticking.Clear(); coroutines.Clear(); destroyQueue.Clear();
            defer = 0; frame = 0; fixedAccumulator = 0;
        }

        // ---- hierarchy and lifecycle -------------------------------------------------------

        internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy) yield break;
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                foreach (var g in Walk(child.gameObject, includeInactive))
                    yield return g;
        }

        internal static void SetScene(GameObject go, SceneManagement.Scene scene)
        {
            foreach (var g in Walk(go, true)) g.scene = scene;
        }

        /// <summary>Brings the object and its children up to date with their active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (defer > 0 || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now != go.live)
            {
                go.live = now;
                foreach (var c in go.components.ToList())
                {
                    if (go.live != now) break;
                    if (c.destroyed || !(c is MonoBehaviour mb)) continue;
                    if (now)
                    {
                        if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                        if (mb.enabled && !mb.onEnabled && go.live && !mb.destroyed) { mb.onEnabled = true; Call(mb, "OnEnable"); }
                    }
                    else
                    {
                        StopCoroutines(co => co.owner == mb);
                        if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    }
                }
            }
            foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        internal static void Added(Component c)
        {
            if (c is ITick t) ticking.Add(t);
            if (c is Collider col) Physics.colliders.Add(col);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (defer == 0 && c.go.live)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                    if (mb.enabled && c.go.live && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.go == null || !b.go.live || !mb.awoken) return;
            if (mb.enabled && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
            else if (!mb.enabled && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        static readonly Dictionary<string, Dictionary<Type, MethodInfo>> methodCache = new Dictionary<string, Dictionary<Type, MethodInfo>>();

        /// <summary>The message on the most derived class that declares it, private or public.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!methodCache.TryGetValue(name, out var byType)) methodCache[name] = byType = new Dictionary<Type, MethodInfo>();
            if (byType.TryGetValue(type, out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return byType[type] = m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMessage(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Host.Errors.Add(e.ToString());
            Host.Print($"[error] {e.GetType().Name}: {e.Message}\n{e.StackTrace}");
        }

        internal static void Broadcast(string message, object arg = null, bool all = false)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.go.live && (all || mb.onEnabled)) Call(mb, message, arg);
        }

        // ---- the frame ---------------------------------------------------------------------

        static void RunStarts()
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.started && mb.onEnabled && !mb.destroyed && mb.go.live)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        internal static void Frame()
        {
            frame++;
            Input.BeginFrame();
            // Each frame lasts a fixed 1/60 s of game time, so Time.time and Time.deltaTime grow
            // by 1/60 × timeScale however long the frame really took. Unity measures the real time
            // between frames.
            float dt = 1f / 60f;
            Time.time += dt * Time.timeScale;
            fixedAccumulator += dt * Time.timeScale;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = dt * Time.timeScale;
            RunStarts();
            // No LateUpdate is sent in this method. Unity sends LateUpdate to every enabled
            // behaviour after Update in each frame.
            Broadcast("Update");
            foreach (var t in ticking.ToList())
                if (t is Component c && !c.destroyed && c.go.live) t.Tick(Time.deltaTime);
            DG.Tweening.TweenEngine.Update();
            ResumeCoroutines();
            EndOfFrame();
            SceneManagement.SceneManager.EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in queue)
                {
                    if (o is GameObject g) DestroyTree(g);
                    else if (o is Component c && !c.destroyed) DestroyComponent(c);
                    else o.destroyed = true;
                }
            }
        }

        internal static void DestroyTree(GameObject g)
        {
            if (g.destroyed) return;
            var all = Walk(g, true).ToList();
            foreach (var go in all)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    StopCoroutines(co => co.owner == mb);
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                }
            foreach (var go in all)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (mb.awoken) Call(mb, "OnDestroy");
            foreach (var go in all)
            {
                go.destroyed = true;
                go.live = false;
                foreach (var c in go.components) Forget(c);
                objects.Remove(go);
            }
            g.transform.parentRef?.children.Remove(g.transform);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(co => co.owner == mb);
                if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            Forget(c);
            c.go.components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) behaviours.Remove(mb);
            if (c is ITick t) ticking.Remove(t);
            if (c is Collider col) Physics.colliders.Remove(col);
        }

        // ---- coroutines --------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && which(co)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.done = true; return; }
                object y = co.routine.Current;
                co.yieldFrame = frame;
                co.wait = y;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.resumeAt = Time.time + w.seconds;
                        return;
                    case WaitUntil u:
                        if (Ready(co)) continue;
                        return;
                    case Coroutine c:
                        if (c.done) continue;
                        return;
                    case IEnumerator e:
                        var sub = new Coroutine { owner = co.owner, routine = e };
                        coroutines.Add(sub);
                        Step(sub);
                        co.wait = sub;
                        if (sub.done) continue;
                        return;
                    // Any other value, null included, waits for the next frame's resume pass after
                    // Update. Unity instead holds WaitForFixedUpdate and WaitForEndOfFrame to
                    // their own points in the frame.
                    default:
                        co.wait = null;
                        return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-4f;
                case WaitUntil u:
                    try { return u.predicate(); }
                    catch (Exception e) { Report(e); co.done = true; return false; }
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        static void ResumeCoroutines()
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && co.yieldFrame != frame && Ready(co) && !co.done) Step(co);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Instantiate -------------------------------------------------------------------

        internal static T Clone<T>(T original, Transform parent, bool worldStays, (Vector3 position, Quaternion rotation)? at) where T : Object
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null) return (T)Serializer.CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy;
            defer++;
            try
            {
                copy = CloneTree(root, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src && !(src is Transform)) Serializer.CopyFields(src, pair.Value, map);
                copy.name = root.name + "(Clone)";
                // When a parent is given, at is not used. Unity's overload that takes both a
                // parent and a position places the copy at that world position and rotation.
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                    if (worldStays) { copy.transform.position = root.transform.position; copy.transform.rotation = root.transform.rotation; }
                }
                else
                {
                    copy.transform.localPosition = at?.position ?? root.transform.position;
                    copy.transform.localRotation = at?.rotation ?? root.transform.rotation;
                }
            }
            finally { defer--; }
            Refresh(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeFlag = src.activeFlag;
            map[src] = go;
            // Only sizeDelta and anchoredPosition are copied from a RectTransform. Unity's
            // Instantiate copies all its layout fields, such as anchors and pivot.
            if (src.transform is RectTransform srt)
            {
                var rt = go.AddComponent<RectTransform>();
                rt.sizeDelta = srt.sizeDelta;
                rt.anchoredPosition = srt.anchoredPosition;
            }
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = go;
                go.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                Added(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentRef = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }
    }

    /// <summary>The fields Unity serializes, copied as Instantiate copies them and read and written as JsonUtility does.</summary>
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsDefined(typeof(SerializeField), false);
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || marked)) continue;
                    if (IsSerializable(f.FieldType)) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool IsElement(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t) || IsSerializableClassOrStruct(t);

        static bool IsSerializableClassOrStruct(Type t) =>
            !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0
            && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericTypeDefinition;

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is string || type.IsPrimitive || type.IsEnum) return value;
            if (value is Array array)
            {
                var et = type.GetElementType();
                var copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), et, map, depth), i);
                return copy;
            }
            if (value is IList list)
            {
                var et = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, et, map, depth));
                return copy;
            }
            if (depth > 8) return null;
            var clone = Activator.CreateInstance(value.GetType(), true);
            foreach (var f in Fields(value.GetType())) f.SetValue(clone, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            return clone;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>A serialized class, array or list field is never null on a new object.</summary>
        internal static void FillNulls(object target, int depth = 0)
        {
            if (depth > 6) return;
            foreach (var f in Fields(target.GetType()))
            {
                var t = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
                    else if (t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t))
                    {
                        var inst = Activator.CreateInstance(t, true);
                        FillNulls(inst, depth + 1);
                        f.SetValue(target, inst);
                    }
                }
            }
        }

        // ---- JSON --------------------------------------------------------------------------

        internal static JsonNode ToNode(object value, Type type)
        {
            if (value == null) return null;
            // An object reference is written as its name and read back by name through
            // Resources.Find. Unity's JsonUtility writes an instanceID for such a field.
            if (value is Object o) return JsonValue.Create(o.name);
            if (value is string s) return JsonValue.Create(s);
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt32(value));
            // Booleans are written as 1 or 0, and FromNode accepts either a number or true.
            // Unity's JsonUtility writes true or false.
            if (value is bool b) return JsonValue.Create(b ? 1 : 0);
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToDouble(value));
            if (value is IList list)
            {
                var arr = new JsonArray();
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                foreach (var item in list) arr.Add(ToNode(item, et));
                return arr;
            }
            var obj = new JsonObject();
            foreach (var f in Fields(value.GetType())) obj[f.Name] = ToNode(f.GetValue(value), f.FieldType);
            return obj;
        }

        internal static object FromNode(JsonNode node, Type type, object existing)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type) && node is JsonValue) return Resources.Find((string)node, type);
            if (type == typeof(string)) return (string)node;
            if (type == typeof(bool)) return node.GetValueKind() == System.Text.Json.JsonValueKind.True || (node.GetValueKind() == System.Text.Json.JsonValueKind.Number && (double)node != 0);
            if (type.IsEnum) return node.GetValueKind() == System.Text.Json.JsonValueKind.String ? Enum.Parse(type, (string)node) : Enum.ToObject(type, (int)node);
            if (type.IsPrimitive) return Convert.ChangeType((double)node, type);
            if (type == typeof(LayerMask) && node is JsonValue) return (LayerMask)(int)node;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = node.AsArray().Select(n => FromNode(n, et, null)).ToList();
                if (type.IsArray) { var arr = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); return arr; }
                var l = (IList)Activator.CreateInstance(type);
                foreach (var i in items) l.Add(i);
                return l;
            }
            object target = existing ?? Activator.CreateInstance(type, true);
            foreach (var f in Fields(type))
                if (node.AsObject().TryGetPropertyValue(f.Name, out var child))
                    f.SetValue(target, FromNode(child, f.FieldType, f.FieldType.IsValueType ? null : f.GetValue(target)));
            return target;
        }
    }
}
