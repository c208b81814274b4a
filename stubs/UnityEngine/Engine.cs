// Stand-in for the engine's player loop, Unity's serializer and scene loading: the host (example/ or a
// test) builds scenes, sets serialized fields and steps frames through this class. Messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnTrigger*) are found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step advances game time by exactly this much (times timeScale), unlike Unity,
        /// where a frame lasts as long as it takes in real time, so here a count of frames maps
        /// straight to seconds.
        /// </summary>
        public const float FrameTime = 0.02f;
        internal const int DontDestroyScene = -1, PrefabScene = -2;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<int, Action> registered = new Dictionary<int, Action>();
        internal static readonly HashSet<int> loaded = new HashSet<int>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static List<GameObject> building;
        static int buildIndex;
        static double fixedTime;
        internal static int frame, fixedStep;

        /// <summary>Exceptions thrown by the scripts' messages; Unity logs them and plays on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && g.root.sceneIndex != PrefabScene).ToList();

        public static void Reset()
        {
            foreach (GameObject g in objects) Kill(g);
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            registered.Clear();
            loaded.Clear();
            touching.Clear();
            Exceptions.Clear();
            building = null;
            frame = fixedStep = 0;
            fixedTime = 0;
            Time.Reset();
            Input.Reset();
            Application.quitRequested = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        internal static void Created(GameObject g)
        {
            g.sceneIndex = building != null ? buildIndex : 0;
            objects.Add(g);
            building?.Add(g);
        }

        internal static void Added(Component c)
        {
            if (c is not MonoBehaviour m) return;
            FillDefaults(m);
            if (building == null && m.gameObject.activeInHierarchy && m.gameObject.root.sceneIndex != PrefabScene) Wake(m);
        }

        // ---- the serializer's part ----

        // The game's own types, and the joystick base that stands in for outside scripts.
        static bool ScriptType(Type t) => t != null && (t.Assembly != typeof(Engine).Assembly || typeof(Joystick).IsAssignableFrom(t));

        /// <summary>
        /// Readonly fields pass this test and get filled, unlike Unity, whose serializer skips
        /// readonly fields.
        /// </summary>
        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static bool SerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
            && t.GetConstructor(Type.EmptyTypes) != null && t.Namespace != "System";

        /// <summary>What Unity's serializer gives a null serialized field: an empty array or List, a new
        /// [Serializable] instance, "" for a string; references to engine objects stay null.</summary>
        public static void FillDefaults(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            if (target is IList list && !(target is Array a && a.Rank != 1))
            {
                foreach (object item in list) if (item != null && SerializableClass(item.GetType())) FillDefaults(item, depth + 1);
                return;
            }
            for (Type t = target.GetType(); ScriptType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields).Where(Serialized))
                {
                    object value = f.GetValue(target);
                    Type ft = f.FieldType;
                    if (value == null)
                    {
                        if (ft == typeof(string)) value = "";
                        else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                        else if (SerializableClass(ft)) value = Activator.CreateInstance(ft);
                        f.SetValue(target, value);
                    }
                    if (value != null && !(value is string) && !(value is Object) && !ft.IsValueType) FillDefaults(value, depth + 1);
                }
        }

        static FieldInfo Field(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Sets a serialized field by name, private ones included, as a scene file does.</summary>
        public static void Set(object target, string field, object value)
        {
            if (!(value is Object)) FillDefaults(value);
            Field(target, field).SetValue(target, value);
        }

        public static object Get(object target, string field) => Field(target, field).GetValue(target);

        // ---- scenes ----

        /// <summary>Builds a registered scene now; Awake and OnEnable wait until all of it is set.</summary>
        public static void LoadScene(int index)
        {
            // The scene is built and woken within this call, whereas Unity's
            // SceneManager.LoadScene completes the load in the next frame.
            var built = building = new List<GameObject>();
            buildIndex = index;
            try { registered[index](); }
            finally { building = null; }
            loaded.Add(index);
            foreach (GameObject g in built)
                if (g.activeInHierarchy && g.root.sceneIndex != PrefabScene)
                    foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList()) Wake(m);
        }

        internal static void UnloadScene(int index)
        {
            loaded.Remove(index);
            foreach (GameObject g in Live().Where(g => g.transform.parent == null && g.sceneIndex == index)) Destroy(g);
        }

        /// <summary>Takes the object and its children out of the scenes: no messages, kept as an original.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.sceneIndex = PrefabScene;
            return go;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.root.sceneIndex = DontDestroyScene;
        }

        // ---- objects ----

        internal static void Destroy(Object obj)
        {
            if (obj is not null && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
        }

        /// <summary>
        /// Destroyed objects and components only get their flags set and are dropped from the
        /// lists; no OnDisable or OnDestroy message is sent, unlike Unity, which sends both.
        /// </summary>
        static void Destroyed()
        {
            foreach (Object o in pendingDestroy.ToList())
            {
                if (o is GameObject g)
                {
                    g.transform.parent?.children.Remove(g.transform);
                    Kill(g);
                }
                else if (o is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                else o.destroyed = true;
            }
            pendingDestroy.Clear();
            objects.RemoveAll(g => g.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var created = new List<GameObject>();
            GameObject Clone(GameObject g, Transform under)
            {
                // Each copy keeps its source's name, unlike Unity, which appends "(Clone)" to the
                // name of the instantiated root.
                var copy = new GameObject(g.name) { tag = g.tag };
                created.Add(copy);
                map[g] = copy;
                if (g.transform is RectTransform r) copy.AddComponent<RectTransform>().sizeDelta = r.sizeDelta;
                map[g.transform] = copy.transform;
                if (under != null) copy.transform.SetParent(under);
                copy.transform.localPosition = g.transform.localPosition;
                copy.transform.localRotation = g.transform.localRotation;
                copy.transform.localScale = g.transform.localScale;
                copy.SetActive(g.activeSelf);
                foreach (Component c in g.components.Where(c => !(c is Transform)))
                {
                    Component cc = (Component)c.Copy();
                    cc.gameObject = copy;
                    if (cc is MonoBehaviour m) { m.awoken = m.started = false; }
                    copy.components.Add(cc);
                    map[c] = cc;
                }
                foreach (Transform child in g.transform.children.ToList()) Clone(child.gameObject, copy.transform);
                return copy;
            }
            // Built like a scene, so that no message runs before every reference points at the copies.
            var building0 = building;
            int index0 = buildIndex;
            building = new List<GameObject>();
            buildIndex = building0 != null ? buildIndex : 0;
            GameObject result;
            try { result = Clone(source, parent); }
            finally { building = building0; buildIndex = index0; }
            foreach (GameObject g in created)
                foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>()) Remap(m, map, 0);
            if (building0 == null)
                foreach (GameObject g in created.Where(g => g.activeInHierarchy))
                    foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList()) Wake(m);
            else building0.AddRange(created);
            return original is GameObject ? (T)(Object)result : (T)map[original];
        }

        static object Remapped(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remapped(arr.GetValue(i), map, depth), i);
                    return arr;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(Remapped(item, map, depth));
                    return list;
                case object x when SerializableClass(x.GetType()) && depth < 7:
                    object c = x.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(x, null);
                    Remap(c, map, depth + 1);
                    return c;
                default: return value;
            }
        }

        static void Remap(object target, Dictionary<Object, Object> map, int depth)
        {
            // Every instance field is remapped, serialized or not, whereas Unity's Instantiate
            // carries only serialized fields over to the copy.
            for (Type t = target.GetType(); ScriptType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsStatic && !f.IsLiteral) f.SetValue(target, Remapped(f.GetValue(target), map, depth));
        }

        // ---- messages ----

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
                if (found != null) break;
            }
            return messages[(type, name)] = found;
        }

        internal static void Send(MonoBehaviour m, string name, object arg = null)
        {
            MethodInfo method = Message(m.GetType(), name);
            if (method == null) return;
            try
            {
                object result = method.Invoke(m, method.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine) StartCoroutine(m, routine);
            }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        static void Log(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        static void Wake(MonoBehaviour m)
        {
            if (m.destroyed) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
            if (m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnEnable");
        }

        internal static void ActiveChanged(GameObject g, bool active)
        {
            if (building != null || g.root.sceneIndex == PrefabScene) return;
            var subtree = new List<GameObject>();
            void Walk(GameObject o)
            {
                subtree.Add(o);
                foreach (Transform child in o.transform.children) if (child.gameObject.activeSelf) Walk(child.gameObject);
            }
            Walk(g);
            // Deactivation only stops the coroutines of the subtree's behaviours; no OnDisable is
            // sent, unlike Unity, which sends OnDisable to each behaviour that was active and
            // enabled.
            if (!active)
            {
                coroutines.RemoveAll(c => subtree.Contains(c.owner.gameObject));
                return;
            }
            if (!g.activeInHierarchy) return;
            foreach (GameObject o in subtree)
                foreach (MonoBehaviour m in o.components.OfType<MonoBehaviour>().ToList()) Wake(m);
        }

        static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>();

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour m in Behaviours())
                if (m.started && m.isActiveAndEnabled) Send(m, name);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour m in Behaviours())
                if (m.awoken && !m.started && m.isActiveAndEnabled)
                {
                    m.started = true;
                    Send(m, "Start");
                }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(c => c.owner == owner);

        static void Resume(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Log(e); more = false; }
            if (!more) { coroutines.Remove(c); return; }
            c.wait = c.routine.Current;
            c.frame = frame;
            c.fixedStep = fixedStep;
            if (c.wait is WaitForSeconds w) c.wakeTime = Time.timeAsDouble + w.seconds;
        }

        static void ResumeAll(bool afterFixedStep)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.owner.destroyed) continue;
                // Any yielded value other than WaitForSeconds or WaitForFixedUpdate, a nested
                // Coroutine included, resumes on the next frame, unlike Unity, which waits for a
                // yielded Coroutine to finish.
                bool ready = afterFixedStep
                    ? c.wait is WaitForFixedUpdate && fixedStep > c.fixedStep
                    : c.wait is WaitForSeconds ? Time.timeAsDouble >= c.wakeTime - 1e-6 : !(c.wait is WaitForFixedUpdate) && frame > c.frame;
                if (ready) Resume(c);
            }
        }

        // ---- the player loop ----

        /// <summary>One frame of FrameTime seconds: fixed steps by scaled time, Update, coroutines,
        /// LateUpdate, then the pending Destroys.</summary>
        public static void Step()
        {
            frame++;
            RunStarts();
            fixedTime += FrameTime * Time.timeScale;
            while (fixedTime >= Time.fixedDeltaTime - 1e-7)
            {
                fixedTime -= Time.fixedDeltaTime;
                fixedStep++;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Simulate();
                Triggers();
                Time.inFixedStep = false;
                ResumeAll(true);
            }
            Time.Advance(FrameTime * Time.timeScale);
            RunStarts();
            Broadcast("Update");
            ResumeAll(false);
            Broadcast("LateUpdate");
            Destroyed();
            Input.EndFrame();
        }

        static void Triggers()
        {
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Pairs are found by overlapping axis-aligned bounds and need no Rigidbody,
                    // unlike Unity, which tests the colliders' real shapes and sends trigger
                    // messages only where one of the pair has a Rigidbody.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds)) now.Add((a, b));
                }
            foreach ((Collider a, Collider b) in now)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Trigger(a, b, message);
            }
            foreach ((Collider a, Collider b) in touching)
                if (!now.Contains((a, b)) && colliders.Contains(a) && colliders.Contains(b)) Trigger(a, b, "OnTriggerExit");
            touching = now;
        }

        static void Trigger(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!m.destroyed && m.started) Send(m, message, b);
            foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!m.destroyed && m.started) Send(m, message, a);
        }

        internal static IEnumerable<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled);
    }
}
