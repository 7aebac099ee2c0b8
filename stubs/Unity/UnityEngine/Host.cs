// Stand-in for the Unity player loop, the host the example and the tests drive: it loads a scene
// built in code, runs the RuntimeInitializeOnLoadMethod methods, steps frames (Start, Update,
// coroutines, 2D physics and triggers, particles, end of frame), feeds input and unloads
// everything so a fresh scene can be loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
        private static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        private static List<Action> s_Later = new List<Action>();
        private static int s_Frame;

        /// <summary>
        /// Exceptions thrown by game code during messages, coroutines and UI events, logged as Unity
        /// does; kept across unloads until the host clears them.
        /// </summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        #region Scene

        /// <summary>
        /// Runs the BeforeSceneLoad initializers of the given assemblies, builds the scene, then runs
        /// the AfterSceneLoad ones.
        /// </summary>
        public static void LoadScene(Action buildScene, params Assembly[] assemblies)
        {
            RunInitializers(assemblies, RuntimeInitializeLoadType.BeforeSceneLoad);
            buildScene();
            RunInitializers(assemblies, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>
        /// Only the load type passed is run, and LoadScene passes only BeforeSceneLoad and
        /// AfterSceneLoad; Unity also runs methods marked SubsystemRegistration,
        /// AfterAssembliesLoaded or BeforeSplashScreen, which this host never runs.
        /// </summary>
        private static void RunInitializers(Assembly[] assemblies, RuntimeInitializeLoadType when)
        {
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && attribute.loadType == when)
                        {
                            method.Invoke(null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every object and clears the engine and service stand-ins, as a new launch of the
        /// app would find them. Saved PlayerPrefs are read again from disk on next use.
        /// </summary>
        public static void Unload()
        {
            foreach (GameObject g in Objects.ToArray())
            {
                if (!Object.IsNull(g) && g.transform.parent == null)
                {
                    g.DestroyHierarchy();
                }
            }
            Objects.Clear();
            s_Coroutines.Clear();
            s_Later.Clear();
            s_Resources.Clear();
            Physics2D.Reset();
            ParticleSystem.s_Playing.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            QuitRequested = false;
            ServiceReset?.Invoke();
        }

        internal static event Action ServiceReset;

        public static void RegisterResource(string path, Object asset)
        {
            s_Resources[path] = asset;
        }

        internal static Object FindResource(string path)
        {
            s_Resources.TryGetValue(path, out Object asset);
            return asset;
        }

        #endregion

        #region Frames

        /// <summary>Queues a service answer for the start of the next frame.</summary>
        internal static void Later(Action action)
        {
            s_Later.Add(action);
        }

        /// <summary>Runs one frame of the given length in seconds, before time scaling.</summary>
        public static void Step(float seconds)
        {
            s_Frame++;
            Time.Advance(seconds);

            List<Action> later = s_Later;
            s_Later = new List<Action>();
            foreach (Action action in later)
            {
                Guard(action);
            }

            Physics2D.Simulate(Time.deltaTime);
            ParticleSystem.Tick(Time.deltaTime);

            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.m_Started && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_Started && !Object.IsNull(b) && b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }

            RunCoroutines(false);
            RunCoroutines(true);
            Input.EndFrame();
        }

        /// <summary>Runs frames of at most 1/30 s until the given game-independent time has passed.</summary>
        public static void Run(float seconds)
        {
            while (seconds > 0.0001f && !QuitRequested)
            {
                float step = System.Math.Min(seconds, 1f / 30f);
                Step(step);
                seconds -= step;
            }
        }

        /// <summary>The device pauses or resumes the app: every active behaviour hears it.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                Send(b, "OnApplicationPause", paused);
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject g in Objects.ToArray())
            {
                if (g.activeInHierarchy)
                {
                    foreach (Component c in g.m_Components)
                    {
                        if (c is MonoBehaviour b && b.m_Awoken && b.enabled)
                        {
                            result.Add(b);
                        }
                    }
                }
            }
            return result;
        }

        public static IEnumerable<GameObject> AllObjects => Objects.ToArray();

        #endregion

        #region Messages

        internal static void Activate(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !Object.IsNull(c) && c.gameObject.activeInHierarchy)
            {
                Send(c, "OnEnable");
            }
            if (c is Rigidbody2D body)
            {
                body.WakeUp();
            }
        }

        internal static void PropagateActivation(GameObject root, bool active)
        {
            List<GameObject> hierarchy = new List<GameObject>();
            Collect(root, hierarchy);
            foreach (GameObject g in hierarchy)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (active)
                    {
                        if (g.activeInHierarchy)
                        {
                            Activate(c);
                        }
                    }
                    else
                    {
                        if (c.m_Awoken && c is Behaviour b && b.enabled)
                        {
                            Send(c, "OnDisable");
                        }
                        StopCoroutines(c);
                    }
                }
            }
        }

        private static void Collect(GameObject g, List<GameObject> result)
        {
            result.Add(g);
            foreach (Transform child in g.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, result);
                }
            }
        }

        /// <summary>
        /// Calls the most derived method of that name, public or private, with no parameter or with
        /// the one given. Exceptions are logged and kept, and the frame goes on.
        /// </summary>
        internal static void Send(Component c, string methodName, object argument = null)
        {
            MethodInfo[] methods = FindMethods(c.GetType(), methodName);
            foreach (MethodInfo method in methods)
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0 || parameters.Length == 1)
                {
                    object[] args = parameters.Length == 0 ? null : new[] { argument };
                    Guard(() =>
                    {
                        object result = method.Invoke(c, args);
                        if (result is IEnumerator routine && c is MonoBehaviour mb)
                        {
                            StartCoroutine(mb, routine);
                        }
                    });
                    return;
                }
            }
        }

        private static MethodInfo[] FindMethods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (!s_Methods.TryGetValue(key, out MethodInfo[] found))
            {
                found = new MethodInfo[0];
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    MethodInfo[] declared = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                    if (declared.Length > 0)
                    {
                        found = declared;
                        break;
                    }
                }
                s_Methods[key] = found;
            }
            return found;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Errors.Add(inner);
                Debug.LogException(inner);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == (object)owner)
                {
                    co.m_Done = true;
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                bool ready;
                if (endOfFrame)
                {
                    ready = co.m_Wait is WaitForEndOfFrame;
                }
                else if (co.m_Wait is WaitForEndOfFrame)
                {
                    ready = false;
                }
                else if (co.m_Wait is WaitForSeconds)
                {
                    ready = Time.time >= co.m_ResumeTime;
                }
                else
                {
                    // A yielded value that is not an IEnumerator, WaitForSeconds or
                    // WaitForEndOfFrame, null included, resumes the routine one frame later
                    // whatever it is; Unity instead waits on a yielded Coroutine until it ends.
                    ready = co.m_YieldFrame < s_Frame;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        private static void Advance(Coroutine co)
        {
            while (co.m_Stack.Count > 0 && !co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved = false;
                bool failed = true;
                Guard(() =>
                {
                    moved = top.MoveNext();
                    failed = false;
                });
                if (failed)
                {
                    co.m_Done = true;
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = yielded;
                co.m_YieldFrame = s_Frame;
                if (yielded is WaitForSeconds wait)
                {
                    co.m_ResumeTime = Time.time + wait.m_Seconds;
                }
                return;
            }
            co.m_Done = true;
        }

        #endregion
    }

    /// <summary>
    /// Instantiate: clones a whole hierarchy with its components, copying what Unity serializes and
    /// pointing references inside the clone at the cloned parts. The clone wakes once complete.
    /// </summary>
    internal static class Cloner
    {
        public static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (original is ScriptableObject)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                return (T)copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CreateHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            clone.transform.SetParent(parent, false);
            if (source.activeSelf)
            {
                clone.SetActive(true);
            }
            return (T)map[original];
        }

        private static GameObject CreateHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.SetActive(false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childClone = CreateHierarchy(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
                if (child.gameObject.activeSelf)
                {
                    childClone.SetActive(true);
                }
            }
            return clone;
        }

        private static readonly HashSet<string> s_Infrastructure = new HashSet<string> { "m_GameObject", "m_Awoken", "m_Started", "m_Destroyed", "m_Parent", "Children" };

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Host).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (s_Infrastructure.Contains(field.Name))
                    {
                        continue;
                    }
                    // Readonly fields pass this test and are copied too, while Unity's serializer
                    // skips readonly fields.
                    bool serialized = field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
                    if (!engineType && (!serialized || field.IsDefined(typeof(NonSerializedAttribute), false)))
                    {
                        continue;
                    }
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            // A null reference stays null in the clone; Unity's serializer gives a field of a
            // serializable class type a new instance instead of null.
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : value;
            }
            if (value is UnityEngine.Events.UnityEventBase e)
            {
                return e.CloneRemapped(target => Remap(target, map));
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(Remap(source.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            if (type.IsClass && type != typeof(string) && type.GetCustomAttribute<SerializableAttribute>() != null && type.Assembly != typeof(object).Assembly)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            // Anything else, such as a Dictionary, an instance of a class without Serializable or
            // an interface-typed value, is shared by reference with the original, whereas Unity's
            // Instantiate leaves fields it does not serialize at the new object's own initial
            // values.
            return value;
        }
    }
}
