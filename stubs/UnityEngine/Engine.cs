// Stand-in for the Unity player loop: scenes, messages, invokes, coroutines and the frame the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public class Invocation
        {
            public Object target;
            public string method;
            public Action action;
            public float due;
            public float repeat;

            public Invocation(Object target, string method, float due, float repeat)
            {
                this.target = target;
                this.method = method;
                this.due = due;
                this.repeat = repeat;
            }
        }

        public static Action<string> Output = Console.WriteLine;
        public static float FrameTime = 0.02f;
        public static event Action OnReset;
        public static bool QuitRequested { get; internal set; }

        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<Invocation> Invokes = new List<Invocation>();
        internal static List<Coroutine> Coroutines = new List<Coroutine>();
        internal static List<Action> Later = new List<Action>();
        internal static string PendingLevel;

        private static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static List<Object> _toDestroy = new List<Object>();
        private static int _deferAwake;
        private static float _fixedAccumulator;

        public static void Print(string line)
        {
            Output(line);
        }

        public static void Register(string scene, Action build)
        {
            _scenes[scene] = build;
        }

        /// <summary>Ends the running game (OnDestroy for every object), forgets scenes, static stand-in state and time, and reads the prefs saved in dataPath.</summary>
        public static void Reset(string dataPath)
        {
            foreach (var go in Objects.ToList())
            {
                DestroyNow(go);
            }
            Invokes.Clear();
            Coroutines.Clear();
            Later.Clear();
            _scenes.Clear();
            _toDestroy.Clear();
            PendingLevel = null;
            QuitRequested = false;
            _fixedAccumulator = 0;
            Time.Reset();
            Input.Clear();
            Physics.Reset();
            Application.persistentDataPath = dataPath;
            Application.loadedLevelName = "";
            PlayerPrefs.Load();
            if (OnReset != null)
            {
                OnReset();
            }
        }

        /// <summary>Builds objects as a scene would: Awake runs for them only once build returns.</summary>
        public static void Build(Action build)
        {
            var before = new HashSet<GameObject>(Objects);
            _deferAwake++;
            try
            {
                build();
            }
            finally
            {
                _deferAwake--;
            }
            foreach (var go in Objects.Where(o => !before.Contains(o)).ToList())
            {
                AwakeAll(go);
            }
        }

        public static void LoadScene(string scene)
        {
            foreach (var go in Objects.Where(o => !o.transform.root.gameObject.persistent).ToList())
            {
                DestroyNow(go);
            }
            Invokes.RemoveAll(i => i.target == null);
            Coroutines.RemoveAll(c => c.owner == null);
            Application.loadedLevelName = scene;
            Print("scene " + scene);
            Build(_scenes[scene]);
            StartAll();
        }

        /// <summary>Takes a scene-built object out of the scene, as a prefab asset that only Instantiate brings in.</summary>
        public static T MakePrefab<T>(T obj) where T : Object
        {
            var go = obj is GameObject ? obj as GameObject : (obj as Component).gameObject;
            foreach (var t in go.GetComponentsInChildren<Transform>())
            {
                Objects.Remove(t.gameObject);
                t.gameObject.inScene = false;
            }
            return obj;
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f && !QuitRequested; t += FrameTime)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            var later = Later.ToList();
            Time.unscaledTime += FrameTime;
            var delta = FrameTime * Time.timeScale;
            StartAll();
            _fixedAccumulator += delta;
            while (Time.timeScale > 0 && _fixedAccumulator >= Time.fixedDeltaTime - 0.00001f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Simulate();
                Time.inFixedStep = false;
            }
            Time.frameTime += delta;
            Time.frameDelta = delta;
            Broadcast("Update");
            foreach (var coroutine in Coroutines.ToList())
            {
                if (coroutine.owner != null && coroutine.owner.gameObject.activeInHierarchy && Coroutines.Contains(coroutine))
                {
                    Step(coroutine);
                }
            }
            foreach (var invocation in Invokes.Where(i => i.due <= Time.time + 0.00001f).OrderBy(i => i.due).ToList())
            {
                if (!Invokes.Contains(invocation))
                {
                    continue;
                }
                if (invocation.repeat >= 0)
                {
                    invocation.due += invocation.repeat;
                }
                else
                {
                    Invokes.Remove(invocation);
                }
                if (invocation.target != null && invocation.action != null)
                {
                    invocation.action();
                }
                else if (invocation.target != null)
                {
                    Call((MonoBehaviour)invocation.target, invocation.method);
                }
            }
            Broadcast("LateUpdate");
            foreach (var action in later)
            {
                Later.Remove(action);
                action();
            }
            Input.Clear();
            foreach (var obj in _toDestroy.ToList())
            {
                DestroyNow(obj);
            }
            _toDestroy.Clear();
            Invokes.RemoveAll(i => i.target == null);
            if (PendingLevel != null)
            {
                var level = PendingLevel;
                PendingLevel = null;
                LoadScene(level);
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e, coroutine.owner, "coroutine");
                more = false;
            }
            if (!more)
            {
                Coroutines.Remove(coroutine);
            }
        }

        private static void StartAll()
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                StartOnce(behaviour);
            }
        }

        private static void StartOnce(MonoBehaviour behaviour)
        {
            if (!behaviour.started && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in Objects.ToList())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.components.OfType<MonoBehaviour>());
                }
            }
            return list;
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
                {
                    StartOnce(behaviour);
                    Call(behaviour, message);
                }
            }
        }

        /// <summary>Sends a message to every MonoBehaviour of the object that has a method of that name, as SendMessage does.</summary>
        public static void Send(GameObject go, string method, object argument)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                Call(behaviour, method, argument);
            }
        }

        internal static void Call(MonoBehaviour behaviour, string method, params object[] arguments)
        {
            var info = FindMethod(behaviour.GetType(), method);
            if (info == null || behaviour.destroyed)
            {
                return;
            }
            var parameters = info.GetParameters().Length == 0 ? new object[0] : arguments;
            try
            {
                info.Invoke(behaviour, parameters);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, behaviour, method);
            }
        }

        internal static void Report(Exception e, Object source, string method)
        {
            Print("exception " + e.GetType().Name + ": " + e.Message + " (" + source.GetType().Name + "." + method + ")");
        }

        private static MethodInfo FindMethod(Type type, string method)
        {
            var key = type.FullName + "/" + method;
            MethodInfo info;
            if (!_methods.TryGetValue(key, out info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
                }
                _methods[key] = info;
            }
            return info;
        }

        internal static void Awake(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (_deferAwake > 0 || behaviour == null || behaviour.awoken)
            {
                return;
            }
            behaviour.awoken = true;
            Call(behaviour, "Awake");
        }

        private static void AwakeAll(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                foreach (var component in go.components.ToList())
                {
                    Awake(component);
                }
            }
        }

        internal static void Activated(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>())
            {
                AwakeAll(t.gameObject);
            }
        }

        internal static void Deactivated(GameObject go)
        {
            Coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                _toDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var component = obj as Component;
            if (component != null && !(component is Transform))
            {
                if (component is MonoBehaviour && ((MonoBehaviour)component).awoken)
                {
                    Call((MonoBehaviour)component, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            var go = component != null ? component.gameObject : (GameObject)obj;
            foreach (var child in go.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.awoken)
                {
                    Call(behaviour, "OnDestroy");
                }
            }
            foreach (var c in go.components)
            {
                c.destroyed = true;
            }
            go.destroyed = true;
            if (go.transform.parent != null && !go.transform.parent.destroyed)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            Objects.Remove(go);
        }

        internal static Object Clone(Object original)
        {
            var source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy;
            _deferAwake++;
            try
            {
                copy = CloneTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
            }
            finally
            {
                _deferAwake--;
            }
            foreach (var t in copy.GetComponentsInChildren<Transform>())
            {
                AwakeAll(t.gameObject);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            if (parent != null)
            {
                copy.transform.parent = parent;
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            foreach (var component in source.components)
            {
                if (!(component is Transform))
                {
                    var target = (Component)Activator.CreateInstance(component.GetType(), true);
                    target.gameObject = copy;
                    copy.components.Add(target);
                    map[component] = target;
                }
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    var value = field.GetValue(source);
                    if (field.FieldType.Namespace == "UnityEngine.Events")
                    {
                        // Event fields get a fresh empty instance, so no listener carries over to
                        // the clone; Unity's Instantiate keeps listeners set up in the editor.
                        value = Activator.CreateInstance(field.FieldType);
                    }
                    object mapped;
                    if (value != null && map.TryGetValue(value, out mapped))
                    {
                        value = mapped;
                    }
                    // A value outside the cloned tree is assigned as is, so a list, array or
                    // serializable class field of the clone is the same instance as the
                    // original's; Unity gives the clone its own copy of such serialized data.
                    field.SetValue(target, value);
                }
            }
        }
    }
}
