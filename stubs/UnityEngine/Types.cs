// Stand-in for the Unity engine's value types and services (namespace UnityEngine): vectors, time,
// random numbers, log, keys, the application (language, platform, scene loading, pause and quit),
// animation and audio components, the network flag and Resources.Load of host-registered templates.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        // From min up to but not including max.
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[log] " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + message);
        }
    }

    public enum KeyCode
    {
        Escape,
        Home,
        Menu
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        // Host side: holds or releases a key.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                s_held.Add(key);
            }
            else
            {
                s_held.Remove(key);
            }
        }
    }

    public enum SystemLanguage
    {
        Arabic,
        Chinese,
        ChineseSimplified,
        ChineseTraditional,
        English,
        Korean,
        Turkish
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer,
        OSXPlayer
    }

    public static class Application
    {
        /// <summary>
        /// Fixed to English and Android until the host changes them, where Unity reports the
        /// device's language and platform.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity-game-example");
        public static int loadedLevel = -1;
        public static string loadedLevelName = string.Empty;

        // The load happens at the end of the frame.
        public static void LoadLevel(int index)
        {
            Engine.RequestLoad(index);
        }

        public static void LoadLevel(string name)
        {
            // An unknown name gives index -1, which Step treats as no load asked for, so the call
            // is silently dropped; Unity logs an error instead.
            Engine.RequestLoad(Engine.SceneIndex(name));
        }

        /// <summary>
        /// Only prints the address; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[browser] open " + url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public class AnimationState : Object
    {
        public float length;
    }

    public class Animation : Behaviour
    {
        private Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        public string m_playing;

        public AnimationState this[string clipName]
        {
            get
            {
                AnimationState state;
                m_states.TryGetValue(clipName, out state);
                return state;
            }
        }

        // Host side: the clip that the scene gives this object.
        public void AddClip(string clipName, float length)
        {
            AnimationState state = new AnimationState();
            state.name = clipName;
            state.length = length;
            m_states[clipName] = state;
        }

        public bool Play(string clipName)
        {
            m_playing = clipName;
            return m_states.ContainsKey(clipName);
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("[audio] play " + clip.name);
        }
    }

    public static class Network
    {
        public static bool isServer;
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path)
        {
            Object asset;
            s_assets.TryGetValue(path, out asset);
            return asset;
        }

        // Host side: a template object, taken out of the scene, that Load returns for the path.
        public static void Register(string path, GameObject template)
        {
            Take(template);
            s_assets[path] = template;
        }

        private static void Take(GameObject go)
        {
            Engine.s_objects.Remove(go);
            foreach (Transform child in go.transform.m_children)
            {
                Take(child.gameObject);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
