// Stand-in for the Unity engine's core (namespace UnityEngine): a small real engine with a tree of
// objects and active flags, Awake / Start / Update, Destroy at the end of the frame, scene loading
// with DontDestroyOnLoad and OnLevelWasLoaded, SendMessage by name and coroutines started by name.
// The host program (example/) registers the scenes and runs the frames through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        private string m_name = string.Empty;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.s_toDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            go.transform.root.gameObject.m_keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Engine.Clone(source, map);
            copy.name = source.name + "(Clone)";
            Engine.RemapAndAwake(map);
            return original is GameObject ? copy : map[original];
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.s_objects.ToArray())
            {
                if (!go.m_active || go.m_destroyed)
                {
                    continue;
                }
                // Only components are matched, so asking for GameObject finds nothing, where Unity
                // returns the active game objects.
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_destroyed)
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_keepOnLoad;
        private Transform m_transform;

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.s_objects.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        // Each object keeps its own flag, as the engine's 'active' did: a child of an inactive
        // object still runs and shows unless it is switched off too (SetActiveRecursively).
        public bool active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public void SetActiveRecursively(bool state)
        {
            m_active = state;
            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.SetActiveRecursively(state);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            // Awake runs at once, or with the scene's scripts during a load, even when this object
            // is inactive; Unity holds back Awake until an object is first active.
            if (c is MonoBehaviour)
            {
                Engine.Awake((MonoBehaviour)c);
            }
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        // Calls the method of that name on every script of this object, private ones too, with the
        // value when the method takes one argument.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour && Engine.Call((MonoBehaviour)c, methodName, value))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        // A name, or a path from a root object such as "Shop/Bank"; active objects only.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split(new char[] { '/' }, 2);
            foreach (GameObject go in Engine.s_objects)
            {
                if (go.m_active && !go.m_destroyed && go.name == parts[0] && (parts.Length == 1 || go.transform.parent == null))
                {
                    if (parts.Length == 1)
                    {
                        return go;
                    }
                    Transform child = go.transform.FindChild(parts[1]);
                    if (child != null && child.gameObject.m_active)
                    {
                        return child.gameObject;
                    }
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return m_gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value)
        {
            m_gameObject.SendMessage(methodName, value);
        }

        internal Component CloneShallow()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            // The local position and scale stay as they are, so the object moves with its new
            // parent; Unity's parent setter changes them to keep the world position.
            set
            {
                if (m_parent != null)
                {
                    m_parent.m_children.Remove(this);
                }
                m_parent = value;
                if (value != null)
                {
                    value.m_children.Add(this);
                }
            }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        // A path of child names separated by '/'; null when a part is missing.
        public Transform FindChild(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator m_routine;
        internal MonoBehaviour m_owner;
        internal object m_waitFor;
        internal int m_startFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        // Runs the routine to its first yield now, then once a frame; a yielded WWW is waited on
        // until it is done.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_routine = routine;
            co.m_owner = this;
            co.m_startFrame = Engine.s_frame;
            if (routine.MoveNext())
            {
                co.m_waitFor = routine.Current;
                Engine.s_coroutines.Add(co);
            }
            return co;
        }
    }

    /// <summary>
    /// The host's side of the engine: scenes, frames, pause and quit.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Object> s_toDestroy = new List<Object>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        private static List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        private static List<MonoBehaviour> s_pendingAwake;
        private static int s_levelToLoad = -1;
        internal static int s_frame;
        private static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        public static bool HasQuit;

        public static void AddScene(string sceneName, Action build)
        {
            s_scenes.Add(new KeyValuePair<string, Action>(sceneName, build));
        }

        public static int SceneIndex(string sceneName)
        {
            return s_scenes.FindIndex(s => s.Key == sceneName);
        }

        internal static void RequestLoad(int index)
        {
            s_levelToLoad = index;
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return s_objects.ToArray(); }
        }

        /// <summary>
        /// One frame: Start for scripts not started yet, Update, Start for scripts added during
        /// Update, coroutines, the destroys of this frame, and then a scene load asked for.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            s_frame++;
            RunStarts();
            foreach (MonoBehaviour mb in Scripts())
            {
                if (mb.m_started)
                {
                    Call(mb, "Update", null);
                }
            }
            RunStarts();
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                // A coroutine stops with its object, and resumes from the frame after it started.
                if (!co.m_owner || !co.m_owner.gameObject.m_active)
                {
                    s_coroutines.Remove(co);
                    continue;
                }
                // Only a WWW is waited on: any other yielded value, a WaitForSeconds or a
                // Coroutine included, resumes on the next frame, where Unity waits for the time or
                // the nested routine.
                WWW www = co.m_waitFor as WWW;
                if ((www != null && !www.isDone) || co.m_startFrame == s_frame)
                {
                    continue;
                }
                if (co.m_routine.MoveNext())
                {
                    co.m_waitFor = co.m_routine.Current;
                }
                else
                {
                    s_coroutines.Remove(co);
                }
            }
            FlushDestroy();
            if (s_levelToLoad >= 0)
            {
                int level = s_levelToLoad;
                s_levelToLoad = -1;
                LoadNow(level);
            }
        }

        /// <summary>
        /// Destroys every object but those kept with DontDestroyOnLoad, builds the scene, wakes
        /// its scripts and sends OnLevelWasLoaded(index) to all.
        /// </summary>
        public static void LoadNow(int index)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.transform.root.gameObject.m_keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Application.loadedLevel = index;
            Application.loadedLevelName = s_scenes[index].Key;
            s_pendingAwake = new List<MonoBehaviour>();
            s_scenes[index].Value();
            List<MonoBehaviour> woken = s_pendingAwake;
            s_pendingAwake = null;
            foreach (MonoBehaviour mb in woken)
            {
                Call(mb, "Awake", null);
            }
            foreach (MonoBehaviour mb in Scripts())
            {
                Call(mb, "OnLevelWasLoaded", index);
            }
        }

        /// <summary>
        /// Removes everything, kept objects too, so that a test starts from nothing.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                DestroyNow(go);
            }
            s_toDestroy.Clear();
            s_coroutines.Clear();
            s_scenes.Clear();
            s_levelToLoad = -1;
            Resources.s_assets.Clear();
            Input.s_held.Clear();
            HasQuit = false;
        }

        public static void Pause(bool pause)
        {
            Broadcast("OnApplicationPause", pause);
        }

        internal static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            HasQuit = true;
        }

        private static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in Scripts())
            {
                Call(mb, message, value);
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in Scripts())
            {
                if (!mb.m_started)
                {
                    mb.m_started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        // The enabled scripts of active objects, in the order the objects were made.
        private static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_active || go.m_destroyed)
                {
                    continue;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb && mb.enabled)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (s_pendingAwake != null)
            {
                s_pendingAwake.Add(mb);
            }
            else
            {
                Call(mb, "Awake", null);
            }
        }

        private static void FlushDestroy()
        {
            List<Object> list = new List<Object>(s_toDestroy);
            s_toDestroy.Clear();
            foreach (Object obj in list)
            {
                GameObject go = obj as GameObject;
                if (go != null)
                {
                    DestroyNow(go);
                }
                else if (obj)
                {
                    obj.m_destroyed = true;
                    ((Component)obj).gameObject.m_components.Remove((Component)obj);
                }
            }
        }

        private static void DestroyNow(GameObject go)
        {
            // No OnDisable or OnDestroy reaches the scripts, here or in FlushDestroy, whereas
            // Unity sends OnDestroy to each script of a destroyed object whose Awake ran.
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            go.transform.parent = null;
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
            }
            s_objects.Remove(go);
        }

        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            string key = type.FullName + "." + methodName;
            MethodInfo method;
            if (!s_methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == methodName && m.GetParameters().Length <= 1)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                s_methods[key] = method;
            }
            return method;
        }

        // Calls a script's method by name, with the value when it takes one argument.
        internal static bool Call(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo method = FindMethod(mb.GetType(), methodName);
            if (method == null || !mb)
            {
                return false;
            }
            try
            {
                method.Invoke(mb, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
            return true;
        }

        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.m_active = source.m_active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_components)
            {
                if (c is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies every field, private and non-serialized ones too, where
                // Unity's Instantiate copies only serialized fields and leaves the others at their
                // initial values.
                Component cc = c.CloneShallow();
                cc.m_gameObject = copy;
                if (cc is MonoBehaviour)
                {
                    ((MonoBehaviour)cc).m_started = false;
                }
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_children)
            {
                Clone(child.gameObject, map).transform.parent = copy.transform;
            }
            return copy;
        }

        // Points the copies' references into the copied tree at the copies, then wakes them.
        internal static void RemapAndAwake(Dictionary<Object, Object> map)
        {
            foreach (Object copy in new List<Object>(map.Values))
            {
                if (!(copy is MonoBehaviour))
                {
                    continue;
                }
                for (Type t = copy.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only fields that hold an engine object directly are remapped; Unity's
                        // Instantiate also remaps references held in serialized arrays and lists.
                        Object value = f.GetValue(copy) as Object;
                        if (!ReferenceEquals(value, null) && map.ContainsKey(value))
                        {
                            f.SetValue(copy, map[value]);
                        }
                    }
                }
            }
            foreach (Object copy in new List<Object>(map.Values))
            {
                if (copy is MonoBehaviour)
                {
                    Awake((MonoBehaviour)copy);
                }
            }
        }
    }
}
